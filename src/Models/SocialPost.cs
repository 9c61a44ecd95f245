namespace DRAROLIO.ORG.Api.Models;

/// <summary>
/// A post from the organisation's Facebook page or Instagram account, matched on Platform and
/// ExternalId when synced again.
/// </summary>
public class SocialPost
{
    public int Id { get; set; }
    public string Platform { get; set; } = string.Empty;
    public string ExternalId { get; set; } = string.Empty;
    public string Slug { get; set; } = string.Empty;
    public string Title { get; set; } = string.Empty;
    public string Caption { get; set; } = string.Empty;
    public string? MediaUrl { get; set; }
    public string? Permalink { get; set; }
    public DateTime PublishedAt { get; set; }
    public DateTime SyncedAt { get; set; } = DateTime.UtcNow;
}
