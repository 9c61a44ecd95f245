/*
 * A volunteer sign-up, which the tests show can be posted without a token; Email may be null,
 * while phone, city and area of interest default to empty strings.
 */
namespace DRAROLIO.ORG.Api.Models;

public class Volunteer
{
    public int Id { get; set; }
    public string FullName { get; set; } = string.Empty;
    public string? Email { get; set; }
    public string Phone { get; set; } = string.Empty;
    public string City { get; set; } = string.Empty;
    public string AreaOfInterest { get; set; } = string.Empty;
    public string? Availability { get; set; }
    public string? Message { get; set; }
    public VolunteerStatus Status { get; set; }
    public DateTime CreatedAt { get; set; } = DateTime.UtcNow;
}
