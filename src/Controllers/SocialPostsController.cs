/*
 * Serves stored social media posts to the public and lets permitted admins pull recent posts from
 * the Meta service or publish a new one. Sync fetches the feed, loads the matching stored rows in
 * one query, and then updates or inserts each item through Apply. It saves everything once and
 * then writes an audit entry. Publish checks the image URL, sends the request through the Meta
 * service, and stores the returned item the same way. Both admin writes turn
 * InvalidOperationException into 409 and MetaGraphException into 502, and the slugs built by
 * CreateSlug are what GetBySlug looks up.
 */
using System.Text.RegularExpressions;
using DRAROLIO.ORG.Api.Data;
using DRAROLIO.ORG.Api.DTOs;
using DRAROLIO.ORG.Api.Models;
using DRAROLIO.ORG.Api.Security;
using DRAROLIO.ORG.Api.Services;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;

namespace DRAROLIO.ORG.Api.Controllers;

[ApiController]
[Route("api/social-posts")]
public sealed class SocialPostsController(AppDbContext db, IMetaGraphService meta, IAuditService audit) : ControllerBase
{
    [HttpGet]
    public async Task<ActionResult<IReadOnlyList<SocialPostResponse>>> GetPublic(CancellationToken cancellationToken)
    {
        // Newest posts come first, capped at 60, and the entities are not tracked because they are
        // only mapped to responses.
        var posts = await db.SocialPosts
            .AsNoTracking()
            .OrderByDescending(post => post.PublishedAt)
            .Take(60)
            .ToListAsync(cancellationToken);

        return Ok(posts.Select(ToResponse).ToArray());
    }

    [HttpGet("{slug}")]
    public async Task<ActionResult<SocialPostResponse>> GetBySlug(string slug, CancellationToken cancellationToken)
    {
        // An unknown slug gives null and so a 404; if two rows shared a slug, only the first one
        // found is returned.
        var post = await db.SocialPosts
            .AsNoTracking()
            .FirstOrDefaultAsync(item => item.Slug == slug, cancellationToken);

        return post is null ? NotFound() : Ok(ToResponse(post));
    }

    [Authorize(Policy = "Permission:" + AppPermissions.SocialUpdatesView)]
    [HttpGet("admin/status")]
    public ActionResult<MetaConnectionStatus> GetStatus()
    {
        return Ok(meta.GetConnectionStatus());
    }

    [Authorize(Policy = "Permission:" + AppPermissions.SocialUpdatesManage)]
    [HttpPost("admin/sync")]
    public async Task<ActionResult<SocialPostSyncResponse>> Sync(CancellationToken cancellationToken)
    {
        try
        {
            var feed = await meta.GetRecentPostsAsync(cancellationToken);
            // The query below filters by ExternalId alone, so rows from another platform with the
            // same id can load; the lookup inside the loop also matches Platform so that such a
            // row is never reused.
            var externalIds = feed.Select(item => item.ExternalId).ToArray();
            var existing = await db.SocialPosts
                .Where(post => externalIds.Contains(post.ExternalId))
                .ToListAsync(cancellationToken);

            foreach (var item in feed)
            {
                var post = existing.FirstOrDefault(candidate => candidate.Platform == item.Platform && candidate.ExternalId == item.ExternalId);
                if (post is null)
                {
                    post = new SocialPost
                    {
                        Platform = item.Platform,
                        ExternalId = item.ExternalId,
                        Slug = CreateSlug(item.Platform, item.ExternalId)
                    };
                    db.SocialPosts.Add(post);
                }

                Apply(post, item);
            }

            // One save covers every insert and update, and the audit entry is written only after
            // that save succeeds.
            await db.SaveChangesAsync(cancellationToken);
            await audit.LogAsync("Sync", "SocialPosts", string.Empty, $"Synced {feed.Count} Meta posts");

            // The counts compare the exact strings "Facebook" and "Instagram", so a feed item with
            // any other platform value is saved but counted in neither.
            return Ok(new SocialPostSyncResponse(
                feed.Count(item => item.Platform == "Facebook"),
                feed.Count(item => item.Platform == "Instagram"),
                DateTime.UtcNow));
        }
        catch (InvalidOperationException exception)
        {
            return Conflict(new { message = exception.Message });
        }
        catch (MetaGraphException exception)
        {
            return StatusCode(StatusCodes.Status502BadGateway, new { message = exception.Message });
        }
    }

    [Authorize(Policy = "Permission:" + AppPermissions.SocialUpdatesManage)]
    [HttpPost("admin/publish")]
    public async Task<ActionResult<SocialPostResponse>> Publish(PublishSocialPostRequest request, CancellationToken cancellationToken)
    {
        if (!string.IsNullOrWhiteSpace(request.ImageUrl)
            && (!Uri.TryCreate(request.ImageUrl, UriKind.Absolute, out var imageUri) || imageUri.Scheme != Uri.UriSchemeHttps))
        {
            return BadRequest(new { message = "Use a publicly accessible HTTPS image URL." });
        }

        try
        {
            var result = await meta.PublishAsync(request, cancellationToken);
            var post = new SocialPost
            {
                Platform = result.Platform,
                ExternalId = result.ExternalId,
                Slug = CreateSlug(result.Platform, result.ExternalId)
            };
            Apply(post, result);
            db.SocialPosts.Add(post);
            await db.SaveChangesAsync(cancellationToken);
            // The Id is read after SaveChangesAsync, which fills in the key the database
            // generated.
            await audit.LogAsync("Publish", nameof(SocialPost), post.Id.ToString(), post.Platform);

            // Returns 201 with a location that points at GetBySlug for the new slug.
            return CreatedAtAction(nameof(GetBySlug), new { slug = post.Slug }, ToResponse(post));
        }
        catch (InvalidOperationException exception)
        {
            return Conflict(new { message = exception.Message });
        }
        catch (MetaGraphException exception)
        {
            return StatusCode(StatusCodes.Status502BadGateway, new { message = exception.Message });
        }
    }

    /// <summary>
    /// Overwrites every content field from the feed item, so a later sync replaces local edits, and
    /// it stamps SyncedAt with the current UTC time for both new and existing posts.
    /// </summary>
    private static void Apply(SocialPost post, MetaFeedItem item)
    {
        post.Title = GetTitle(item.Caption);
        post.Caption = item.Caption;
        post.MediaUrl = item.MediaUrl;
        post.Permalink = item.Permalink;
        post.PublishedAt = item.PublishedAt;
        post.SyncedAt = DateTime.UtcNow;
    }

    private static string GetTitle(string caption)
    {
        // The title is the first line that is not blank after trimming. TrimEntries also strips a
        // trailing \r, so "\n  Food drive today \r\nmore" gives "Food drive today". A blank
        // caption falls back to the fixed title, and a longer line is cut to 100 characters and
        // then right-trimmed.
        var title = caption.Split('\n', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries)
            .FirstOrDefault();
        if (string.IsNullOrWhiteSpace(title))
            return "Harbor Trust update";
        return title.Length <= 100 ? title : title[..100].TrimEnd();
    }

    private static string CreateSlug(string platform, string externalId)
    {
        // Lowercases the id, turns each run of characters outside a-z, 0-9, _ and - into one dash,
        // and trims dashes at the ends. For example, "Instagram" with id "17890_ABC:12" gives
        // "instagram-17890_abc-12". The platform is only lowercased.
        var publicPart = Regex.Replace(externalId.ToLowerInvariant(), "[^a-z0-9_-]+", "-").Trim('-');
        return $"{platform.ToLowerInvariant()}-{publicPart}";
    }

    /// <summary>
    /// SyncedAt is left out of the public response.
    /// </summary>
    private static SocialPostResponse ToResponse(SocialPost post)
    {
        return new SocialPostResponse(
            post.Id,
            post.Platform,
            post.Slug,
            post.Title,
            post.Caption,
            post.MediaUrl,
            post.Permalink,
            post.PublishedAt);
    }
}
