/*
 * Drives the beneficiary lifecycle through the API: registration, notes, search with a status
 * filter, approval, admission, discharge and the combined case file. Side effects are checked
 * straight in the database through api.Db. RegisterAsync signs in as admin and creates a
 * beneficiary, then returns that client for further calls along with the new id. Each test
 * registers its own beneficiary because the fixture's database is shared across the class. The
 * tests pin down the status rules: only Pending and Approved can be set directly. Discharge needs
 * a prior admission, and refused moves answer 409.
 */
using System.Net;
using System.Net.Http.Json;
using DRAROLIO.ORG.Api.Models;
using Microsoft.EntityFrameworkCore;

namespace DRAROLIO.ORG.Api.Tests;

public class BeneficiaryTests(ApiFactory api) : IClassFixture<ApiFactory>
{
    /// <summary>
    /// The registration number is a parameter so tests can reuse or vary it to probe duplicate
    /// handling; the form data is a set the API accepts.
    /// </summary>
    private static object Admission(string registrationNumber) => new
    {
        registrationNumber,
        admissionAt = DateTimeOffset.UtcNow,
        formData = new { declarationAccepted = true, immediateRisks = new[] { "fall" } }
    };

    /// <summary>
    /// Static and shared, so its discharge time is fixed once when the class is first used and
    /// every test posts the same timestamp.
    /// </summary>
    private static readonly object Discharge = new
    {
        dischargeAt = DateTimeOffset.UtcNow, dischargeReason = "Recovered", destination = "Family home", formData = new { }
    };

    private async Task<(HttpClient Admin, int Id)> RegisterAsync(string name = "Meena Devi")
    {
        var admin = await api.SignInAsync();
        // Registration must answer 201 Created, and the id in its body is what every later route
        // in a test addresses.
        var created = await admin.PostAsJsonAsync("api/beneficiaries", new { fullName = name, phone = "9876500001" })
            .Json(HttpStatusCode.Created);
        return (admin, created.GetProperty("id").GetInt32());
    }

    [Fact]
    public async Task RegisterNotifiesAndAudits()
    {
        var (_, id) = await RegisterAsync("Lakshmi Rao");

        // Registration has two side effects. It adds a NewBeneficiary notification tied to the id,
        // and a Create audit row recorded under the signed-in username; EntityId is stored as
        // text, hence the ToString comparison.
        Assert.True(await api.Db(db => db.Notifications.AnyAsync(n => n.Type == "NewBeneficiary" && n.RelatedId == id)));
        Assert.True(await api.Db(db => db.AuditLogs.AnyAsync(a => a.Entity == "Beneficiary" && a.EntityId == id.ToString()
            && a.Action == "Create" && a.Username == "admin")));
    }

    [Fact]
    public async Task ListSearchesAndFiltersWithNotes()
    {
        var (admin, id) = await RegisterAsync("Sunita Searchable");
        await admin.PostAsJsonAsync($"api/beneficiaries/{id}/notes", new { note = "Visited family" }).Json();

        // A unique name keeps the single match deterministic even though other tests add rows to
        // the same database. A new registration is Pending, so the same search filtered by
        // Approved returns nothing.
        var found = await admin.GetAsync("api/beneficiaries?search=Searchable&status=Pending").Json();
        var listed = Assert.Single(found.EnumerateArray());
        // List entries embed their notes, so the note added above appears at index 0.
        Assert.Equal("Visited family", listed.GetProperty("notes")[0].GetProperty("note").GetString());
        Assert.Empty((await admin.GetAsync("api/beneficiaries?search=Searchable&status=Approved").Json()).EnumerateArray());
        await admin.GetAsync($"api/beneficiaries/{id}").Status(HttpStatusCode.OK);
    }

    [Fact]
    public async Task ApproveThenDelete()
    {
        var (admin, id) = await RegisterAsync();

        // The status goes out as the enum value and comes back as its integer, hence the cast in
        // the comparison.
        var approved = await admin.PutAsJsonAsync($"api/beneficiaries/{id}/status", new { status = BeneficiaryStatus.Approved }).Json();
        Assert.Equal((int)BeneficiaryStatus.Approved, approved.GetProperty("status").GetInt32());

        // The delete answers 204 and the next lookup by id gives 404, so the record is gone from
        // lookup.
        await admin.DeleteAsync($"api/beneficiaries/{id}").Status(HttpStatusCode.NoContent);
        await admin.GetAsync($"api/beneficiaries/{id}").Status(HttpStatusCode.NotFound);
    }

    [Fact]
    public async Task AdmitThenDischargeFillsTheCaseFile()
    {
        var (admin, id) = await RegisterAsync();
        await admin.PostAsJsonAsync($"api/beneficiaries/{id}/notes", new { note = "Intake call" }).Json();

        // The raw response is kept rather than only the parsed body, so its Location header can be
        // followed to the new admission.
        var admitted = await admin.PostAsJsonAsync($"api/beneficiaries/{id}/admissions", Admission("ADM-1"));
        var admission = await admitted.Json(HttpStatusCode.Created);
        await admin.GetAsync(admitted.Headers.Location).Status(HttpStatusCode.OK);

        var discharged = await admin.PostAsJsonAsync($"api/beneficiaries/{id}/discharges", Discharge);
        var discharge = await discharged.Json(HttpStatusCode.Created);
        // The discharge request names no admission, yet its admissionId must equal the admission
        // just created, so the API links it to the open admission itself.
        Assert.Equal(admission.GetProperty("id").GetInt32(), discharge.GetProperty("admissionId").GetInt32());
        await admin.GetAsync(discharged.Headers.Location).Status(HttpStatusCode.OK);

        var caseFile = await admin.GetAsync($"api/beneficiaries/{id}/case-file").Json();
        // After discharge the case file reads Closed and gathers exactly one admission, one
        // discharge and the single note.
        Assert.Equal("Closed", caseFile.GetProperty("status").GetString());
        Assert.Equal(1, caseFile.GetProperty("admissions").GetArrayLength());
        Assert.Equal(1, caseFile.GetProperty("discharges").GetArrayLength());
        Assert.Equal(1, caseFile.GetProperty("notes").GetArrayLength());
    }

    [Fact]
    public async Task StatusMovesOnlyBetweenPendingAndApproved()
    {
        var (admin, id) = await RegisterAsync();
        // Active cannot be set through the status endpoint, not even from Pending; it answers 409.
        await admin.PutAsJsonAsync($"api/beneficiaries/{id}/status", new { status = BeneficiaryStatus.Active })
            .Status(HttpStatusCode.Conflict);

        await admin.PostAsJsonAsync($"api/beneficiaries/{id}/admissions", Admission("")).Status(HttpStatusCode.Created);
        // Once admitted, the beneficiary can no longer be moved back to Pending by the status
        // endpoint.
        await admin.PutAsJsonAsync($"api/beneficiaries/{id}/status", new { status = BeneficiaryStatus.Pending })
            .Status(HttpStatusCode.Conflict);
    }

    [Fact]
    public async Task AdmissionFormErrorsComeBackTogether()
    {
        var (admin, id) = await RegisterAsync();
        // The body holds several invalid form values at once, and all of them come back together
        // under errors.form, four entries here, rather than only the first.
        var problem = await admin.PostAsJsonAsync($"api/beneficiaries/{id}/admissions", new
        {
            admissionAt = DateTimeOffset.UtcNow,
            formData = new { declarationAccepted = "true", familyContactAvailable = "Yes", otherIdLast4 = "12-AB" }
        }).Json(HttpStatusCode.BadRequest);

        Assert.Equal(4, problem.GetProperty("errors").GetProperty("form").GetArrayLength());
    }

    [Fact]
    public async Task AdmissionConflictsAndUnknownBeneficiary()
    {
        var (admin, first) = await RegisterAsync();
        var (_, second) = await RegisterAsync();
        await admin.PostAsJsonAsync($"api/beneficiaries/{first}/admissions", Admission("REG-7")).Status(HttpStatusCode.Created);

        // A number padded with spaces still clashes with the same number held by another
        // beneficiary, so numbers are compared after trimming.
        await admin.PostAsJsonAsync($"api/beneficiaries/{second}/admissions", Admission(" REG-7 ")).Status(HttpStatusCode.Conflict);
        // A second admission for a beneficiary already admitted conflicts, even with a fresh
        // number.
        await admin.PostAsJsonAsync($"api/beneficiaries/{first}/admissions", Admission("REG-8")).Status(HttpStatusCode.Conflict);
        // An id no beneficiary has gives 404.
        await admin.PostAsJsonAsync("api/beneficiaries/999999/admissions", Admission("REG-9")).Status(HttpStatusCode.NotFound);
    }

    [Fact]
    public async Task OnlyAnActiveBeneficiaryIsDischarged()
    {
        var (admin, id) = await RegisterAsync();
        // Discharge before any admission is refused with 409. After an admission the first
        // discharge succeeds and a repeat is refused again.
        await admin.PostAsJsonAsync($"api/beneficiaries/{id}/discharges", Discharge).Status(HttpStatusCode.Conflict);

        await admin.PostAsJsonAsync($"api/beneficiaries/{id}/admissions", Admission("")).Status(HttpStatusCode.Created);
        await admin.PostAsJsonAsync($"api/beneficiaries/{id}/discharges", Discharge).Status(HttpStatusCode.Created);
        await admin.PostAsJsonAsync($"api/beneficiaries/{id}/discharges", Discharge).Status(HttpStatusCode.Conflict);
    }
}
