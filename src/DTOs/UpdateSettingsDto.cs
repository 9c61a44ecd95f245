/*
 * Carries organisation, contact, locale and receipt settings; every field is nullable, so each may
 * be left out.
 */
namespace DRAROLIO.ORG.Api.DTOs;

public record UpdateSettingsDto(
    string? OrgName,
    string? LogoUrl,
    string? ContactEmail,
    string? ContactPhone,
    string? Address,
    string? RegistrationNumber,
    string? Currency,
    string? TimeZone,
    string? DateFormat,
    string? ReceiptPrefix
);
