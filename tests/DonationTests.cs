/*
 * Tests the public donation flow end to end. Initiate stores a Pending donation with an order id,
 * and confirm checks a checkout signature before completing the donation with exactly one receipt.
 * The admin endpoints list donations, sum totals and issue tax receipts. Payment imitates the
 * checkout callback by signing with the key secret from the host's own configuration, so confirm
 * sees a valid signature. The fixture's database is shared, so totals are compared with what the
 * database holds rather than with fixed numbers.
 */
using System.Net;
using System.Net.Http.Json;
using System.Security.Cryptography;
using System.Text;
using DRAROLIO.ORG.Api.Models;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;

namespace DRAROLIO.ORG.Api.Tests;

public class DonationTests(ApiFactory api) : IClassFixture<ApiFactory>
{
    /// <summary>
    /// A shared donor body for every initiate call; its amount has a fractional part, so the summed
    /// totals exercise decimals.
    /// </summary>
    private static readonly object Donor = new { donorName = "Asha", email = "asha@example.org", phone = "98450", amount = 1500.50, purpose = "Meals" };

    /// <summary>
    /// What the checkout hands back after a payment: signed with the key secret of the settings.
    /// </summary>
    private object Payment(int donationId, string orderId, string paymentId = "pay_1")
    {
        // The null-forgiving operator assumes the test host supplies this setting; without it the
        // signing below would fail.
        var secret = api.Services.GetRequiredService<IConfiguration>()["Razorpay:KeySecret"]!;
        // This is a lowercase hex HMAC-SHA256 of the UTF-8 text orderId, a pipe and paymentId,
        // keyed by the secret's UTF-8 bytes. For example, order_A with pay_1 signs the text
        // "order_A|pay_1".
        var signature = Convert.ToHexStringLower(HMACSHA256.HashData(Encoding.UTF8.GetBytes(secret),
            Encoding.UTF8.GetBytes(orderId + "|" + paymentId)));
        return new { donationId, razorpayOrderId = orderId, razorpayPaymentId = paymentId, razorpaySignature = signature };
    }

    private async Task<(int Id, string OrderId)> InitiateAsync()
    {
        // Initiate is called from an anonymous client, so starting a donation needs no sign-in.
        var started = await api.CreateClient().PostAsJsonAsync("api/donations/initiate", Donor).Json();
        return (started.GetProperty("donationId").GetInt32(), started.GetProperty("orderId").GetString()!);
    }

    [Fact]
    public async Task InitiateStoresAPendingDonationWithTheOrderId()
    {
        var (id, orderId) = await InitiateAsync();

        Assert.StartsWith("order_", orderId);
        var donation = await api.Db(db => db.Donations.SingleAsync(d => d.Id == id));
        // One tuple comparison checks both the Pending status and the stored order id.
        Assert.Equal((DonationStatus.Pending, orderId), (donation.Status, donation.RazorpayOrderId));
    }

    [Fact]
    public async Task ConfirmCompletesWithOneReceiptAndARepeatReturnsIt()
    {
        var (id, orderId) = await InitiateAsync();
        var client = api.CreateClient();

        var receipt = await client.PostAsJsonAsync("api/donations/confirm", Payment(id, orderId)).Json();
        Assert.Equal("Completed", receipt.GetProperty("status").GetString());
        // The receipt number joins the prefix, the current UTC year and the donation id padded to
        // six digits, so id 42 gives DRAROLIO-<year>-000042.
        Assert.Equal($"DRAROLIO-{DateTime.UtcNow:yyyy}-{id:D6}", receipt.GetProperty("receiptNumber").GetString());

        // Confirming twice returns the same receipt number and still leaves exactly one receipt
        // row for the donation.
        var again = await client.PostAsJsonAsync("api/donations/confirm", Payment(id, orderId)).Json();
        Assert.Equal(receipt.GetProperty("receiptNumber").GetString(), again.GetProperty("receiptNumber").GetString());
        Assert.Equal(1, await api.Db(db => db.Receipts.CountAsync(r => r.DonationId == id)));
    }

    [Fact]
    public async Task ConfirmRefusesWrongSignatureOtherOrderAndUnknownDonation()
    {
        var (id, orderId) = await InitiateAsync();
        var (_, otherOrderId) = await InitiateAsync();
        var client = api.CreateClient();

        // A signature of the right length that was not computed with the secret is refused with
        // 400.
        await client.PostAsJsonAsync("api/donations/confirm", new
        {
            donationId = id, razorpayOrderId = orderId, razorpayPaymentId = "pay_1", razorpaySignature = new string('0', 64)
        }).Status(HttpStatusCode.BadRequest);
        // This signature is valid but made for the other donation's order, so it does not match
        // this donation and gets 400.
        await client.PostAsJsonAsync("api/donations/confirm", Payment(id, otherOrderId)).Status(HttpStatusCode.BadRequest);
        // An unknown donation gives 404, and after all three refusals the donation is still
        // Pending.
        await client.PostAsJsonAsync("api/donations/confirm", Payment(999999, orderId)).Status(HttpStatusCode.NotFound);
        Assert.Equal(DonationStatus.Pending, await api.Db(db => db.Donations.Where(d => d.Id == id).Select(d => d.Status).SingleAsync()));
    }

    [Fact]
    public async Task LocalTestDonationIsHiddenFromNonLoopbackCallers()
    {
        // The test host gives no remote address, which counts as not local.
        await api.CreateClient().PostAsJsonAsync("api/donations/local-test", Donor).Status(HttpStatusCode.NotFound);
    }

    [Fact]
    public async Task ListAndSummariesCountCompletedDonations()
    {
        var (id, orderId) = await InitiateAsync();
        await api.CreateClient().PostAsJsonAsync("api/donations/confirm", Payment(id, orderId)).Json();
        await InitiateAsync();
        var admin = await api.SignInAsync();

        // The check uses at least two because the shared database may hold donations from other
        // tests.
        Assert.True((await admin.GetAsync("api/donations").Json()).GetArrayLength() >= 2);
        var completed = await api.Db(db => db.Donations.Where(d => d.Status == DonationStatus.Completed).ToListAsync());
        var summary = await admin.GetAsync("api/donations/summary").Json();
        // Total raised equals the sum of every completed amount in the database, so the pending
        // donation made above adds nothing.
        Assert.Equal(completed.Sum(d => d.Amount), summary.GetProperty("totalRaised").GetDecimal());
        // goal-summary answers without a token, and its donation count must match every completed
        // row in the database.
        var month = await api.CreateClient().GetAsync("api/donations/goal-summary").Json();
        Assert.Equal(completed.Count, month.GetProperty("donations").GetInt32());
    }

    [Fact]
    public async Task ReceiptsAreListedAndTaxReceiptsFollowTheRules()
    {
        var admin = await api.SignInAsync();
        var (pending, _) = await InitiateAsync();
        // Inserted straight into the database as Completed and with no receipt, so the generate
        // endpoint has something to issue.
        var completed = new Donation { DonorName = "Ravi", Email = "r@example.org", Amount = 700, Status = DonationStatus.Completed };
        await api.Db(db =>
        {
            db.Donations.Add(completed);
            // A receipt whose number marks it as a test one, attached to its own completed
            // donation, backs the isTest check below.
            db.Receipts.Add(new Receipt { ReceiptNumber = "DRAROLIO-TEST-2026-000001", Donation = new Donation { Status = DonationStatus.Completed } });
            return db.SaveChangesAsync();
        });

        // Generation gives 404 for a missing donation and 400 for a pending one. The first request
        // for a completed donation yields a TaxReceipt, and a second request for it is refused
        // with 400.
        await admin.PostAsync("api/receipts/generate/999999", null).Status(HttpStatusCode.NotFound);
        await admin.PostAsync($"api/receipts/generate/{pending}", null).Status(HttpStatusCode.BadRequest);
        var tax = await admin.PostAsync($"api/receipts/generate/{completed.Id}", null).Json();
        Assert.Equal((int)ReceiptType.TaxReceipt, tax.GetProperty("type").GetInt32());
        await admin.PostAsync($"api/receipts/generate/{completed.Id}", null).Status(HttpStatusCode.BadRequest);

        var receipts = await admin.GetAsync("api/receipts").Json();
        // Finds a receipt in the listing by its number and reads its isTest flag; Single throws if
        // the number is absent or repeated.
        bool IsTest(string? number) => receipts.EnumerateArray()
            .Single(r => r.GetProperty("receiptNumber").GetString() == number).GetProperty("isTest").GetBoolean();
        Assert.True(IsTest("DRAROLIO-TEST-2026-000001"));
        Assert.False(IsTest(tax.GetProperty("receiptNumber").GetString()));
        // Each listed receipt carries organization details, and the first entry's name must match
        // the expected one.
        Assert.Equal("Sample Welfare Trust", receipts[0].GetProperty("organization").GetProperty("name").GetString());
    }
}
