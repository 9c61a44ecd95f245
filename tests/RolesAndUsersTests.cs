/*
 * Covers administration of roles and admin users: the permission catalogue, and creating, updating
 * and deleting roles with checks on names and permission keys. It also covers the user lifecycle
 * and the guards that protect existing roles, the signed-in user and the last SuperAdmin. Named
 * picks one entry from a JSON array by its name. Most calls run as the seeded admin. UserRules
 * also inserts a role directly into the database to reach a guard that no role made through the
 * API can reach.
 */
using System.Net;
using System.Net.Http.Json;
using System.Text.Json;
using DRAROLIO.ORG.Api.Models;
using Microsoft.EntityFrameworkCore;

namespace DRAROLIO.ORG.Api.Tests;

public class RolesAndUsersTests(ApiFactory api) : IClassFixture<ApiFactory>
{
    /// <summary>
    /// Single throws when the name is missing or appears more than once.
    /// </summary>
    private static JsonElement Named(JsonElement list, string name) =>
        list.EnumerateArray().Single(item => item.GetProperty("name").GetString() == name);

    [Fact]
    public async Task RolesAreListedCreatedUpdatedAndDeleted()
    {
        var admin = await api.SignInAsync();
        var catalogue = await admin.GetAsync("api/roles/permissions").Json();
        Assert.Contains(catalogue.EnumerateArray(), p => p.GetProperty("key").GetString() == "social-updates.manage"
            && p.GetProperty("category").GetString() == "Social updates");

        // The padded name is trimmed, since later calls address the role as Editor. A repeated
        // permission key is accepted on create.
        await admin.PostAsJsonAsync("api/roles", new { name = " Editor ", description = "Blog", permissions = new[] { "blog.view", "blog.view" } }).Json();
        // An update replaces the whole permission set, which is why only blog.manage remains
        // afterwards.
        await admin.PutAsJsonAsync("api/roles/Editor", new { description = "Blog and news", permissions = new[] { "blog.manage" } })
            .Status(HttpStatusCode.NoContent);

        var roles = await admin.GetAsync("api/roles").Json();
        var editor = Named(roles, "Editor");
        Assert.Equal("blog.manage", Assert.Single(editor.GetProperty("permissions").EnumerateArray()).GetString());
        // The roles listing counts users per role, and only the seeded admin holds SuperAdmin, so
        // the count is 1.
        Assert.Equal(1, Named(roles, "SuperAdmin").GetProperty("userCount").GetInt32());

        await admin.DeleteAsync("api/roles/Editor").Status(HttpStatusCode.NoContent);
        // Deleting the role also removes its permission grant rows.
        Assert.False(await api.Db(db => db.RolePermissions.AnyAsync(grant => grant.RoleName == "Editor")));
    }

    [Fact]
    public async Task RoleRules()
    {
        var admin = await api.SignInAsync();
        object Role(string name, params string[] permissions) => new { name, description = "", permissions };

        // A single-letter name is refused with 400.
        await admin.PostAsJsonAsync("api/roles", Role("a")).Status(HttpStatusCode.BadRequest);
        // Auditor already exists, so creating it, updating it or deleting it all answer 409.
        await admin.PostAsJsonAsync("api/roles", Role("Auditor")).Status(HttpStatusCode.Conflict);
        // Refused keys are reported once each and in submission order. users.manage is refused for
        // a role made through the API, and donors.VIEW because keys match case-sensitively; the
        // valid donors.view is not reported.
        var refused = await admin.PostAsJsonAsync("api/roles", Role("Helper", "users.manage", "donors.VIEW", "donors.view"))
            .Json(HttpStatusCode.BadRequest);
        Assert.Equal(["users.manage", "donors.VIEW"], refused.GetProperty("invalidPermissions").EnumerateArray().Select(k => k.GetString()));

        await admin.PutAsJsonAsync("api/roles/Auditor", new { description = "", permissions = Array.Empty<string>() })
            .Status(HttpStatusCode.Conflict);
        await admin.DeleteAsync("api/roles/Auditor").Status(HttpStatusCode.Conflict);

        await admin.PostAsJsonAsync("api/roles", Role("Helper", "donors.view")).Json();
        await admin.PostAsJsonAsync("api/users", new { username = "helper", password = "pw", displayName = "H", role = "Helper" }).Json();
        // The Helper role now has a user, so it cannot be deleted.
        await admin.DeleteAsync("api/roles/Helper").Status(HttpStatusCode.Conflict);
    }

    [Fact]
    public async Task UsersAreCreatedUpdatedAndDeleted()
    {
        var admin = await api.SignInAsync();
        // The username is sent with spaces, and the later sign-in with the trimmed name succeeds.
        var user = await admin.PostAsJsonAsync("api/users", new { username = " priya ", password = "pw-1", displayName = "Priya", role = "FinanceAdmin" }).Json();
        var id = user.GetProperty("id").GetInt32();
        // The "$2" prefix is the bcrypt hash format, so the password is stored hashed rather than
        // as sent.
        Assert.StartsWith("$2", await api.Db(db => db.AdminUsers.Where(u => u.Id == id).Select(u => u.PasswordHash).SingleAsync()));
        await api.SignInAsync("priya", "pw-1");

        var updated = await admin.PutAsJsonAsync($"api/users/{id}", new { displayName = "Priya S", role = "Auditor", isActive = true }).Json();
        Assert.Equal("Auditor", updated.GetProperty("role").GetString());
        Assert.Contains((await admin.GetAsync("api/users").Json()).EnumerateArray(), u => u.GetProperty("displayName").GetString() == "Priya S");

        await admin.DeleteAsync($"api/users/{id}").Status(HttpStatusCode.NoContent);
    }

    [Fact]
    public async Task UserRules()
    {
        var admin = await api.SignInAsync();
        // Looks up the seeded admin's id, the same account this client is signed in as.
        var adminId = (await admin.GetAsync("api/users").Json()).EnumerateArray()
            .Single(u => u.GetProperty("username").GetString() == "admin").GetProperty("id").GetInt32();

        // "admin " trims to an existing username and is refused with 400; an unknown role such as
        // Ghost is refused with 400 too.
        await admin.PostAsJsonAsync("api/users", new { username = "admin ", password = "pw", displayName = "X", role = "ReadOnly" })
            .Status(HttpStatusCode.BadRequest);
        await admin.PostAsJsonAsync("api/users", new { username = "nobody", password = "pw", displayName = "X", role = "Ghost" })
            .Status(HttpStatusCode.BadRequest);
        // The signed-in admin can neither demote nor deactivate nor delete itself; each answers
        // 409.
        await admin.PutAsJsonAsync($"api/users/{adminId}", new { displayName = "Me", role = "ReadOnly", isActive = true })
            .Status(HttpStatusCode.Conflict);
        await admin.PutAsJsonAsync($"api/users/{adminId}", new { displayName = "Me", role = "SuperAdmin", isActive = false })
            .Status(HttpStatusCode.Conflict);
        await admin.DeleteAsync($"api/users/{adminId}").Status(HttpStatusCode.Conflict);

        // Only a role granted users.manage outside the API can reach the last-SuperAdmin rule: every
        // other holder of that code is a SuperAdmin.
        await api.Db(db =>
        {
            // Added directly along with its grant row, bypassing the API's refusal of users.manage
            // for new roles.
            db.Roles.Add(new AppRole { Name = "Ops", Permissions = [new RolePermission { RoleName = "Ops", PermissionKey = "users.manage" }] });
            return db.SaveChangesAsync();
        });
        var ops = await api.SignInWithRoleAsync("Ops");
        // The Ops user is not the target, so these 409s come from the last-SuperAdmin rule. The
        // admin is the only SuperAdmin, so demoting, deactivating or deleting it is refused.
        await ops.PutAsJsonAsync($"api/users/{adminId}", new { displayName = "A", role = "ReadOnly", isActive = true })
            .Status(HttpStatusCode.Conflict);
        await ops.PutAsJsonAsync($"api/users/{adminId}", new { displayName = "A", role = "SuperAdmin", isActive = false })
            .Status(HttpStatusCode.Conflict);
        await ops.DeleteAsync($"api/users/{adminId}").Status(HttpStatusCode.Conflict);
        // Renaming while keeping the SuperAdmin role and the active state is allowed.
        await ops.PutAsJsonAsync($"api/users/{adminId}", new { displayName = "Renamed", role = "SuperAdmin", isActive = true }).Json();
    }
}
