/*
 * Carries a volunteer sign-up; only email, availability and message may be null.
 */
namespace DRAROLIO.ORG.Api.DTOs;

public record CreateVolunteerDto(
    string FullName,
    string? Email,
    string Phone,
    string City,
    string AreaOfInterest,
    string? Availability,
    string? Message
);
