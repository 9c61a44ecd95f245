/*
 * Tests the social post endpoints. Admin publishing stores a post with a title and slug derived
 * from it, and the post is then served publicly. Sync pulls the page feeds without duplicating
 * posts already stored. Configuration decides whether Facebook and Instagram are available at all.
 * api.With builds a host with one setting overridden, and SignInAsync(host:) signs in against it,
 * so a test can run against a differently configured app. A refused access token must surface as
 * 502 and leave stored posts untouched.
 */
using System.Net;
using System.Net.Http.Json;
using Microsoft.EntityFrameworkCore;

namespace DRAROLIO.ORG.Api.Tests;

public class SocialPostTests(ApiFactory api) : IClassFixture<ApiFactory>
{
    /// <summary>
    /// The image URL defaults to an https address; tests pass null or an http address to probe the
    /// image checks.
    /// </summary>
    private static object Post(string platform, string caption, string? imageUrl = "https://example.org/camp.jpg") =>
        new { platform, caption, imageUrl };

    [Fact]
    public async Task PublishedPostIsStoredAndPublic()
    {
        var admin = await api.SignInAsync();
        // The title comes from the caption's first non-blank line with its padding removed, so the
        // leading newline and spaces drop away and "Eye camp on Sunday" is left.
        var caption = "\n   Eye camp on Sunday  \nFree check-ups for all";

        var response = await admin.PostAsJsonAsync("api/social-posts/admin/publish", Post("Facebook", caption));
        var post = await response.Json(HttpStatusCode.Created);
        Assert.Equal("Eye camp on Sunday", post.GetProperty("title").GetString());

        var stored = await api.Db(db => db.SocialPosts.SingleAsync(p => p.Id == post.GetProperty("id").GetInt32()));
        // The slug is the lowercase platform name, a hyphen and the post's external id.
        Assert.Equal("facebook-" + stored.ExternalId, stored.Slug);
        var anonymous = api.CreateClient();
        // The Location header points at a public route that answers without a token, and the
        // caption comes back exactly as sent, untrimmed.
        var bySlug = await anonymous.GetAsync(response.Headers.Location).Json();
        Assert.Equal(caption, bySlug.GetProperty("caption").GetString());
        Assert.Contains((await anonymous.GetAsync("api/social-posts").Json()).EnumerateArray(),
            p => p.GetProperty("slug").GetString() == stored.Slug);
    }

    [Fact]
    public async Task SyncStoresTheFeedOnceAndUpdatesStoredPosts()
    {
        var admin = await api.SignInAsync();
        var longLine = new string('x', 150);
        var post = await admin.PostAsJsonAsync("api/social-posts/admin/publish", Post("Instagram", longLine)).Json(HttpStatusCode.Created);
        // A 150-character single line becomes a title cut to 100 characters.
        Assert.Equal(100, post.GetProperty("title").GetString()!.Length);
        // A Facebook post with no image is accepted, while an Instagram post with no image gets
        // 409 further down.
        await admin.PostAsJsonAsync("api/social-posts/admin/publish", Post("Facebook", "Thank you, donors", null)).Json(HttpStatusCode.Created);

        var counts = await admin.PostAsync("api/social-posts/admin/sync", null).Json();
        var stored = await api.Db(db => db.SocialPosts.CountAsync());
        // Sync reports per-platform counts that together equal every stored post, and it fills the
        // permalink of the post published above.
        Assert.Equal(stored, counts.GetProperty("facebookPosts").GetInt32() + counts.GetProperty("instagramPosts").GetInt32());
        Assert.NotNull(await api.Db(db => db.SocialPosts.Where(p => p.Id == post.GetProperty("id").GetInt32()).Select(p => p.Permalink).SingleAsync()));

        // A second sync leaves the count unchanged, because feed items already stored are updated
        // rather than added again.
        await admin.PostAsync("api/social-posts/admin/sync", null).Json();
        Assert.Equal(stored, await api.Db(db => db.SocialPosts.CountAsync()));
    }

    [Fact]
    public async Task PublishChecksTheImage()
    {
        var admin = await api.SignInAsync();
        // An image address using plain http is refused with 400.
        await admin.PostAsJsonAsync("api/social-posts/admin/publish", Post("Facebook", "Hi", "http://example.org/a.jpg"))
            .Status(HttpStatusCode.BadRequest);
        await admin.PostAsJsonAsync("api/social-posts/admin/publish", Post("Instagram", "Hi", null))
            .Status(HttpStatusCode.Conflict);
    }

    [Fact]
    public async Task StatusFollowsTheSettingsAndAnUnconfiguredPageIsRefused()
    {
        var admin = await api.SignInAsync();
        var status = await admin.GetAsync("api/social-posts/admin/status").Json();
        Assert.True(status.GetProperty("instagramConfigured").GetBoolean());

        // A page id of a single space counts as unset and disables both platforms, so sync and
        // publish then answer 409.
        var host = api.With("MetaGraph:PageId", " ");
        var unconfigured = await api.SignInAsync(host: host);
        status = await unconfigured.GetAsync("api/social-posts/admin/status").Json();
        Assert.False(status.GetProperty("facebookConfigured").GetBoolean() || status.GetProperty("instagramConfigured").GetBoolean());
        await unconfigured.PostAsync("api/social-posts/admin/sync", null).Status(HttpStatusCode.Conflict);
        await unconfigured.PostAsJsonAsync("api/social-posts/admin/publish", Post("Facebook", "Hi")).Status(HttpStatusCode.Conflict);
    }

    [Fact]
    public async Task ARefusedTokenIsABadGateway()
    {
        var refused = await api.SignInAsync(host: api.With("MetaGraph:PageAccessToken", "expired-token"));
        var before = await api.Db(db => db.SocialPosts.CountAsync());

        var error = await refused.PostAsync("api/social-posts/admin/sync", null).Json(HttpStatusCode.BadGateway);
        // The error message names the access token, and the post count taken before is compared
        // afterwards to show nothing was stored.
        Assert.Contains("access token", error.GetProperty("message").GetString());
        await refused.PostAsJsonAsync("api/social-posts/admin/publish", Post("Facebook", "Hi")).Status(HttpStatusCode.BadGateway);
        Assert.Equal(before, await api.Db(db => db.SocialPosts.CountAsync()));
    }
}
