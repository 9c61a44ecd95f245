using System.Net;
using System.Net.Http.Headers;
using System.Net.Http.Json;
using System.Text.Json;
using DRAROLIO.ORG.Api.Data;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;

namespace DRAROLIO.ORG.Api.Tests;

/// <summary>
/// The real Program in Development, on a fresh MariaDB database of its own that is dropped when
/// the fixture ends. The payment and Graph clients reach the stand-ins that scripts/run.sh starts.
/// </summary>
public sealed class ApiFactory : WebApplicationFactory<Program>, IAsyncLifetime
{
    private readonly string _database = "drarolio_test_" + Guid.NewGuid().ToString("N")[..12];

    protected override void ConfigureWebHost(IWebHostBuilder builder) =>
        builder.ConfigureAppConfiguration(configuration => configuration.AddInMemoryCollection(
            new Dictionary<string, string?>
            {
                ["ConnectionStrings:DefaultConnection"] =
                    $"Server=localhost;Database={_database};User=drarolio;Password=drarolio-dev"
            }));

    /// <summary>
    /// The same app and database with some settings changed.
    /// </summary>
    public WebApplicationFactory<Program> With(string key, string value) =>
        WithWebHostBuilder(builder => builder.ConfigureAppConfiguration(configuration =>
            configuration.AddInMemoryCollection(new Dictionary<string, string?> { [key] = value })));

    public Task InitializeAsync() => Task.CompletedTask;

    async Task IAsyncLifetime.DisposeAsync()
    {
        await Db(db => db.Database.EnsureDeletedAsync());
        await DisposeAsync();
    }

    public async Task<T> Db<T>(Func<AppDbContext, Task<T>> work)
    {
        using var scope = Services.CreateScope();
        return await work(scope.ServiceProvider.GetRequiredService<AppDbContext>());
    }

    /// <summary>
    /// A client signed in through POST api/auth/login, by default as the first admin.
    /// </summary>
    public async Task<HttpClient> SignInAsync(
        string username = "admin", string password = "ChangeMe!2026", WebApplicationFactory<Program>? host = null)
    {
        var client = (host ?? this).CreateClient();
        var login = await client.PostAsJsonAsync("api/auth/login", new { username, password }).Json();
        client.DefaultRequestHeaders.Authorization =
            new AuthenticationHeaderValue("Bearer", login.GetProperty("token").GetString());
        return client;
    }

    /// <summary>
    /// Creates a user with the role through the admin API and signs in as that user.
    /// </summary>
    public async Task<HttpClient> SignInWithRoleAsync(string role)
    {
        var username = role + "-" + Guid.NewGuid().ToString("N")[..6];
        var admin = await SignInAsync();
        await admin.PostAsJsonAsync("api/users",
            new { username, password = "secret-pass", displayName = username, role }).Json();
        return await SignInAsync(username, "secret-pass");
    }
}

public static class HttpAssertions
{
    /// <summary>
    /// Asserts the status and reads the JSON body.
    /// </summary>
    public static async Task<JsonElement> Json(this HttpResponseMessage response, HttpStatusCode expected = HttpStatusCode.OK)
    {
        var body = await response.Content.ReadAsStringAsync();
        Assert.True(response.StatusCode == expected, $"{response.StatusCode}: {body}");
        return body.Length == 0 ? default : JsonDocument.Parse(body).RootElement.Clone();
    }

    public static async Task<JsonElement> Json(
        this Task<HttpResponseMessage> request, HttpStatusCode expected = HttpStatusCode.OK) =>
        await (await request).Json(expected);

    public static async Task Status(this Task<HttpResponseMessage> request, HttpStatusCode expected) =>
        await request.Json(expected);
}
