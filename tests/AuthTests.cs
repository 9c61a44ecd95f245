/*
 * Exercises sign-in and authorization against the API hosted by the shared ApiFactory fixture.
 * Every test in the class reuses that fixture, so users created by one test stay visible to later
 * ones. The tests expect a valid admin token to reach the roles listing and a wrong password to
 * get 401. A missing token also gets 401, while a signed-in role without the needed permission
 * gets 403. Deactivating a user must cut off both a token already issued and any fresh login.
 */
using System.Net;
using System.Net.Http.Json;

namespace DRAROLIO.ORG.Api.Tests;

public class AuthTests(ApiFactory api) : IClassFixture<ApiFactory>
{
    [Fact]
    public async Task FirstAdminSignsInAndTheTokenIsAccepted()
    {
        // The client returned here carries the admin's token; seeing SuperAdmin in the roles
        // listing shows the request was authorized.
        var admin = await api.SignInAsync();
        var roles = await admin.GetAsync("api/roles").Json();
        Assert.Contains(roles.EnumerateArray(), role => role.GetProperty("name").GetString() == "SuperAdmin");
    }

    [Fact]
    public async Task WrongPasswordIsRefused()
    {
        await api.CreateClient().PostAsJsonAsync("api/auth/login", new { username = "admin", password = "wrong" })
            .Status(HttpStatusCode.Unauthorized);
    }

    [Fact]
    public async Task AdminEndpointsNeedATokenAndTheRoleCode()
    {
        // An anonymous client gets 401 for a missing token, which the API keeps apart from the 403
        // given to a signed-in but under-privileged role below.
        await api.CreateClient().GetAsync("api/donors").Status(HttpStatusCode.Unauthorized);

        // ReadOnly may view donors but not users.
        var reader = await api.SignInWithRoleAsync("ReadOnly");
        await reader.GetAsync("api/donors").Status(HttpStatusCode.OK);
        await reader.GetAsync("api/users").Status(HttpStatusCode.Forbidden);
    }

    [Fact]
    public async Task DeactivatedUserLosesAccessAtOnce()
    {
        var reader = await api.SignInWithRoleAsync("ReadOnly");
        var admin = await api.SignInAsync();
        var users = await admin.GetAsync("api/users").Json();
        // The test takes the last listed user to be the ReadOnly user that SignInWithRoleAsync
        // created above, so the listing order matters here.
        var user = users.EnumerateArray().Last();

        await admin.PutAsJsonAsync($"api/users/{user.GetProperty("id")}",
            new { displayName = "Reader", role = "ReadOnly", isActive = false }).Json();

        // The reader's token was issued before deactivation yet is refused at once, so the active
        // flag is enforced on each request and not only at login.
        await reader.GetAsync("api/donors").Status(HttpStatusCode.Forbidden);
        await api.CreateClient().PostAsJsonAsync("api/auth/login",
                new { username = user.GetProperty("username").GetString(), password = "secret-pass" })
            .Status(HttpStatusCode.Unauthorized);
    }
}
