namespace DRAROLIO.ORG.Api.Models;

/// <summary>
/// The organisation's profile, kept in a single row. The defaults match the fallbacks used on
/// receipts before any settings are saved.
/// </summary>
public class NgoSetting
{
    public int Id { get; set; }
    public string? OrgName { get; set; } = "Example Relief Trust";
    public string? LogoUrl { get; set; }
    public string? ContactEmail { get; set; } = string.Empty;
    public string? ContactPhone { get; set; } = string.Empty;
    public string? Address { get; set; } = string.Empty;
    public string? RegistrationNumber { get; set; } = string.Empty;
    public string? Currency { get; set; } = "INR";
    public string? TimeZone { get; set; }
    public string? DateFormat { get; set; }
    public string? ReceiptPrefix { get; set; } = "DRAROLIO";
}
