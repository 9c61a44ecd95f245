/*
 * Data shapes for social posts: listed posts, a validated publish request, per-platform sync
 * counts and configuration status.
 */
using System.ComponentModel.DataAnnotations;

namespace DRAROLIO.ORG.Api.DTOs;

public sealed record SocialPostResponse(
    int Id,
    string Platform,
    string? Slug,
    string? Title,
    string? Caption,
    string? MediaUrl,
    string? Permalink,
    DateTime PublishedAt);

public sealed record PublishSocialPostRequest
{
    [Required]
    [RegularExpression("^(Facebook|Instagram)$")]
    public required string Platform { get; init; }

    /// <summary>
    /// Required rejects empty or whitespace-only captions.
    /// </summary>
    [Required]
    [StringLength(63206)]
    public required string Caption { get; init; }

    [Url]
    [StringLength(2048)]
    public string? ImageUrl { get; init; }
}

public sealed record SocialPostSyncResponse(int FacebookPosts, int InstagramPosts, DateTime SyncedAt);

/// <summary>
/// Read from the settings alone; nothing is asked of Meta.
/// </summary>
public sealed record MetaConnectionStatus(bool FacebookConfigured, bool InstagramConfigured);
