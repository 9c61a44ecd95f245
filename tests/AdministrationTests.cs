/*
 * Integration tests for the administrative endpoints, run through HTTP clients against the
 * ApiFactory host and through direct database access. Each test signs in, calls the endpoints,
 * then checks responses, audit rows, notifications or exception logs. The class fixture gives all
 * tests one ApiFactory instance, so assertions on exact counts or single rows depend on what the
 * other tests in the class have written.
 */
using System.Net;
using System.Net.Http.Json;
using System.Text.Json;
using DRAROLIO.ORG.Api.Models;
using Microsoft.EntityFrameworkCore;

namespace DRAROLIO.ORG.Api.Tests;

public class AdministrationTests(ApiFactory api) : IClassFixture<ApiFactory>
{
    /// <summary>
    /// Counts audit rows for an entity name across every test that shares the fixture.
    /// </summary>
    private Task<int> AuditCount(string entity) => api.Db(db => db.AuditLogs.CountAsync(a => a.Entity == entity));

    [Fact]
    public async Task DonorsListWithTheirCompletedDonationsTotalled()
    {
        var admin = await api.SignInAsync();
        // The donor's email is what later links the seeded donations to this donor.
        var donor = await admin.PostAsJsonAsync("api/donors", new { name = "Asha Mehta", type = 0, email = "asha@example.org" }).Json();
        await api.Db(db =>
        {
            // Only the first donation has both the donor's email and Completed status; each of the
            // others differs in email or status.
            db.Donations.AddRange(
                new Donation { DonorName = "A. Mehta", Email = "asha@example.org", Amount = 500, Status = DonationStatus.Completed },
                new Donation { DonorName = "Asha Mehta", Email = "other@example.org", Amount = 250, Status = DonationStatus.Completed },
                new Donation { DonorName = "Asha Mehta", Email = "asha@example.org", Amount = 999, Status = DonationStatus.Pending },
                new Donation { DonorName = "Walk-in", Email = "", Amount = 40, Status = DonationStatus.Completed });
            return db.SaveChangesAsync();
        });

        // Another donor's gift under the same name, and gifts without an email, are not hers.
        var listed = Assert.Single((await admin.GetAsync("api/donors?search=asha@").Json()).EnumerateArray());
        // Only the 500 counts: the 250 has another email and the 999 is Pending.
        Assert.Equal(500m, listed.GetProperty("totalDonated").GetDecimal());
        await admin.PostAsJsonAsync("api/donors", new { name = "Walk-in", type = 0, email = "" }).Json();
        var noEmail = Assert.Single((await admin.GetAsync("api/donors?search=Walk-in").Json()).EnumerateArray());
        // A donor with an empty email totals 0 even though a Completed donation with an empty
        // email exists, so an empty email is not used to match.
        Assert.Equal(0m, noEmail.GetProperty("totalDonated").GetDecimal());

        await admin.DeleteAsync($"api/donors/{donor.GetProperty("id")}").Status(HttpStatusCode.NoContent);
        // Three Donor audit rows: the two creates and the delete.
        Assert.Equal(3, await AuditCount("Donor"));
    }

    [Theory]
    [InlineData("events", "{\"title\":\"Health camp\",\"eventDate\":\"2027-01-10T09:00:00\",\"capacity\":40}", "Event")]
    [InlineData("projects", "{\"name\":\"Night shelter\",\"budget\":150000.50,\"beneficiaryCount\":30}", "Project")]
    public async Task CreateListChangeStatusDelete(string resource, string body, string entity)
    {
        var admin = await api.SignInAsync();
        var created = await admin.PostAsync($"api/{resource}",
            new StringContent(body, System.Text.Encoding.UTF8, "application/json")).Json();
        var id = created.GetProperty("id").GetInt32();
        Assert.Contains((await admin.GetAsync($"api/{resource}").Json()).EnumerateArray(), item => item.GetProperty("id").GetInt32() == id);

        // The same status number is sent for both resources; only its echo is checked.
        var changed = await admin.PutAsJsonAsync($"api/{resource}/{id}/status", new { status = 2 }).Json();
        Assert.Equal(2, changed.GetProperty("status").GetInt32());

        await admin.DeleteAsync($"api/{resource}/{id}").Status(HttpStatusCode.NoContent);
        // Once the row is deleted, the status endpoint answers 404 instead of recreating it.
        await admin.PutAsJsonAsync($"api/{resource}/{id}/status", new { status = 1 }).Status(HttpStatusCode.NotFound);
        // The create, the status change and the delete are expected to give three audit rows for
        // this entity.
        Assert.Equal(3, await AuditCount(entity));
    }

    [Fact]
    public async Task ExpenseIsNotifiedApprovedAndSummed()
    {
        var admin = await api.SignInAsync();
        var project = await admin.PostAsJsonAsync("api/projects", new { name = "Kitchen", budget = 1000, beneficiaryCount = 5 }).Json();
        var expense = await admin.PostAsJsonAsync("api/expenses", new
        {
            title = "Rice", amount = 1200.75, date = DateTime.UtcNow, projectId = project.GetProperty("id").GetInt32()
        }).Json();
        var id = expense.GetProperty("id").GetInt32();
        // Creating an expense leaves a PendingExpense notification that points at the new id.
        Assert.True(await api.Db(db => db.Notifications.AnyAsync(n => n.Type == "PendingExpense" && n.RelatedId == id)));

        // The enum goes out as a number under PutAsJsonAsync's default options, along with a
        // different approver name.
        await admin.PutAsJsonAsync($"api/expenses/{id}/status", new { status = ExpenseStatus.Approved, approvedBy = "Treasurer" }).Json();

        // The approver is the signed-in user, whatever name the request gives.
        var approved = Assert.Single((await admin.GetAsync("api/expenses?status=Approved").Json()).EnumerateArray());
        Assert.Equal("admin", approved.GetProperty("approvedBy").GetString());
        Assert.Equal("Kitchen", approved.GetProperty("project").GetProperty("name").GetString());
        // The only expense is now approved, so the Pending filter returns nothing.
        Assert.Empty((await admin.GetAsync("api/expenses?status=Pending").Json()).EnumerateArray());
        var summary = await admin.GetAsync("api/expenses/summary").Json();
        Assert.Equal(1200.75m, summary.GetProperty("totalApproved").GetDecimal());

        // The project goes; its expense stays, without a project.
        await admin.DeleteAsync($"api/projects/{project.GetProperty("id")}").Status(HttpStatusCode.NoContent);
        var kept = Assert.Single((await admin.GetAsync("api/expenses").Json()).EnumerateArray());
        // The SetNull rule in AppDbContext clears the foreign key rather than blocking or
        // cascading the delete.
        Assert.Equal(JsonValueKind.Null, kept.GetProperty("projectId").ValueKind);
    }

    [Fact]
    public async Task NotificationsAreMarkedReadOneOrAll()
    {
        var admin = await api.SignInAsync();
        for (var i = 0; i < 3; i++)
            await admin.PostAsJsonAsync("api/beneficiaries", new { fullName = $"Person {i}", phone = "1" }).Status(HttpStatusCode.Created);
        var unread = await admin.GetAsync("api/notifications?unreadOnly=true").Json();
        // Counted rather than assumed, since notifications from other tests in the class may also
        // be unread.
        var count = unread.GetArrayLength();

        // Needs at least one unread notification, which the three registrations above are expected
        // to create.
        await admin.PutAsync($"api/notifications/{unread[0].GetProperty("id")}/read", null).Json();
        Assert.Equal(count - 1, (await admin.GetAsync("api/notifications?unreadOnly=true").Json()).GetArrayLength());

        await admin.PutAsync("api/notifications/read-all", null).Status(HttpStatusCode.NoContent);
        Assert.Equal(0, (await admin.GetAsync("api/notifications?unreadOnly=true").Json()).GetArrayLength());
        // Marking notifications read keeps the rows, so the full list still holds every one.
        Assert.Equal(count, (await admin.GetAsync("api/notifications").Json()).GetArrayLength());
    }

    [Fact]
    public async Task SettingsStartAtDefaultsAndTheFirstUpdateCreatesTheRow()
    {
        var admin = await api.SignInAsync();
        var defaults = await admin.GetAsync("api/settings").Json();
        // The default prefix is returned before any settings row exists.
        Assert.Equal("DRAROLIO", defaults.GetProperty("receiptPrefix").GetString());

        await admin.PutAsJsonAsync("api/settings", new { orgName = "Hope Trust", receiptPrefix = "HOPE" }).Json();

        var saved = await admin.GetAsync("api/settings").Json();
        Assert.Equal("Hope Trust", saved.GetProperty("orgName").GetString());
        // Neither GET added a row; the PUT created the single one.
        Assert.Equal(1, await api.Db(db => db.NgoSettings.CountAsync()));
    }

    [Fact]
    public async Task VolunteerSignsUpWithoutATokenAndStatusChangesByName()
    {
        // CreateClient gives an unauthenticated client, so this shows that sign-up needs no token.
        await api.CreateClient().PostAsJsonAsync("api/volunteers",
            new { fullName = "Kiran", phone = "98450", city = "Pune", areaOfInterest = "Teaching" }).Json();
        var admin = await api.SignInAsync();
        var id = (await admin.GetAsync("api/volunteers").Json())[0].GetProperty("id").GetInt32();

        // The status is matched by name regardless of case.
        var changed = await admin.PutAsJsonAsync($"api/volunteers/{id}/status", new { status = "onboarded" }).Json();
        Assert.Equal((int)VolunteerStatus.Onboarded, changed.GetProperty("status").GetInt32());
        // Numeric strings and unknown names both give 400.
        await admin.PutAsJsonAsync($"api/volunteers/{id}/status", new { status = "7" }).Status(HttpStatusCode.BadRequest);
        await admin.PutAsJsonAsync($"api/volunteers/{id}/status", new { status = "Unknown" }).Status(HttpStatusCode.BadRequest);
    }

    [Fact]
    public async Task UnhandledErrorAnswers500AndIsLoggedWithoutSecrets()
    {
        // A payment service that can't be reached makes initiate throw.
        var host = api.With("Razorpay:BaseUrl", "http://127.0.0.1:9/");
        // The client comes from the overridden host, so its requests use that payment address.
        var client = host.CreateClient();
        // Sensitive headers, set so that the stored log can be checked for redaction.
        client.DefaultRequestHeaders.Add("Authorization", "Bearer secret-token");
        client.DefaultRequestHeaders.Add("Cookie", "session=secret");

        var body = await client.PostAsJsonAsync("api/donations/initiate",
            new { donorName = "Ravi", email = "r@example.org", phone = "1", amount = 10 }).Json(HttpStatusCode.InternalServerError);

        // The body carries only a fixed message, never the exception details.
        Assert.Equal("A server error occurred. Please contact support.", body.GetProperty("error").GetString());
        // The log is read through api rather than host, so both are expected to write to the same
        // database.
        var log = await api.Db(db => db.ExceptionLogs.SingleAsync(l => l.Path == "/api/donations/initiate"));
        var headers = JsonDocument.Parse(log.Headers!).RootElement;
        Assert.Equal("[redacted]", headers.GetProperty("Authorization").GetString());
        Assert.Equal("[redacted]", headers.GetProperty("Cookie").GetString());
    }

    [Fact]
    public async Task DatabaseErrorIsLoggedUnderTheCaller()
    {
        var admin = await api.SignInAsync();
        // A projectId that matches no project; the test expects the resulting database error to
        // surface as a 500.
        await admin.PostAsJsonAsync("api/expenses", new { title = "Fuel", amount = 5, date = DateTime.UtcNow, projectId = 999999 })
            .Status(HttpStatusCode.InternalServerError);

        var log = await api.Db(db => db.ExceptionLogs.SingleAsync(l => l.Path == "/api/expenses"));
        // The caller's name is recorded even when the failure came from the database.
        Assert.Equal("admin", log.Username);
    }
}
