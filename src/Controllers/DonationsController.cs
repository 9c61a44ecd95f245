/*
 * Records donations and issues receipts, and reports donation totals. Initiate saves a pending
 * donation and then asks the payment service for an order tagged with the donation id. Confirm
 * later checks that the returned order id matches the stored one and that the signature verifies,
 * then marks the donation completed and attaches a receipt. The test endpoint skips payment and
 * stores a completed donation with a test receipt in one step. CreateReceiptAsync only stages the
 * receipt, so each caller must save afterwards, and both receipt helpers read the first NGO
 * settings row.
 */
using DRAROLIO.ORG.Api.DTOs;
using DRAROLIO.ORG.Api.Data;
using DRAROLIO.ORG.Api.Models;
using DRAROLIO.ORG.Api.Services;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;

namespace DRAROLIO.ORG.Api.Controllers;

[ApiController]
[Route("api/[controller]")]
public class DonationsController : ControllerBase
{
    private readonly AppDbContext _db;
    private readonly IPaymentService _payments;
    private readonly IWebHostEnvironment _environment;

    public DonationsController(AppDbContext db, IPaymentService payments, IWebHostEnvironment environment)
    {
        _db = db;
        _payments = payments;
        _environment = environment;
    }

    [HttpPost("local-test")]
    public async Task<IActionResult> CreateLocalTestDonation(CreateDonationDto dto, CancellationToken cancellationToken)
    {
        var remoteIp = HttpContext.Connection.RemoteIpAddress;
        // Outside Development, or from any non-loopback address, the route answers 404 as if it
        // did not exist, and a missing remote address is treated the same way.
        if (!_environment.IsDevelopment() || remoteIp is null || !System.Net.IPAddress.IsLoopback(remoteIp))
            return NotFound();
        // The upper bound 10000_00 is one million, and the amount is rounded to two decimals only
        // after this check.
        if (dto.Amount <= 0 || dto.Amount > 10000_00)
            return BadRequest(new { message = "Test donation amount must be between ₹1 and ₹10,00,000." });
        if (string.IsNullOrWhiteSpace(dto.DonorName) || string.IsNullOrWhiteSpace(dto.Email) || string.IsNullOrWhiteSpace(dto.Phone))
            return BadRequest(new { message = "Name, email, and phone are required for a test donation." });

        // Both saves below run in one transaction, so a failure while adding the receipt leaves no
        // completed test donation without one.
        await using var transaction = await _db.Database.BeginTransactionAsync(cancellationToken);
        var donation = new Donation
        {
            DonorName = dto.IsAnonymous ? "Anonymous" : dto.DonorName.Trim(),
            Email = dto.Email.Trim(),
            Phone = dto.Phone.Trim(),
            Amount = decimal.Round(dto.Amount, 2),
            Purpose = string.IsNullOrWhiteSpace(dto.Purpose) ? "General Fund" : dto.Purpose.Trim(),
            IsAnonymous = dto.IsAnonymous,
            Status = DonationStatus.Completed
        };

        _db.Donations.Add(donation);
        // This first save assigns donation.Id, which the receipt's DonationId and receipt number
        // need.
        await _db.SaveChangesAsync(cancellationToken);

        var receipt = await CreateReceiptAsync(donation, isTest: true, cancellationToken);
        await _db.SaveChangesAsync(cancellationToken);
        await transaction.CommitAsync(cancellationToken);

        // A test donation never gets a payment id, so paymentId is null in this response.
        return Ok(await CreateReceiptResponseAsync(donation, receipt, isTest: true, cancellationToken));
    }

    /// <summary>Step 1 — create a pending donation and a Razorpay order.</summary>
    [HttpPost("initiate")]
    public async Task<IActionResult> Initiate(CreateDonationDto dto)
    {
        // Only the amount is checked here; the other fields are stored as sent, apart from the
        // anonymous name and the default purpose.
        if (dto.Amount <= 0)
            return BadRequest(new { message = "Amount must be greater than zero." });

        var donation = new Donation
        {
            DonorName = dto.IsAnonymous ? "Anonymous" : dto.DonorName,
            Email = dto.Email,
            Phone = dto.Phone,
            Amount = dto.Amount,
            Purpose = string.IsNullOrWhiteSpace(dto.Purpose) ? "General Fund" : dto.Purpose,
            IsAnonymous = dto.IsAnonymous,
            Status = DonationStatus.Pending
        };
        _db.Donations.Add(donation);
        // Saving first gives the donation its id, which is passed to the payment service as the
        // order reference; the returned order id is stored so Confirm can match it.
        await _db.SaveChangesAsync();

        var orderId = await _payments.CreateOrderAsync(dto.Amount, donation.Id.ToString());
        donation.RazorpayOrderId = orderId;
        await _db.SaveChangesAsync();

        return Ok(new { donationId = donation.Id, orderId, amount = dto.Amount });
    }

    /// <summary>Step 2 — verify the Razorpay payment and auto-generate the receipt.</summary>
    [HttpPost("confirm")]
    public async Task<IActionResult> Confirm(ConfirmDonationDto dto, CancellationToken cancellationToken)
    {
        var donation = await _db.Donations.FirstOrDefaultAsync(d => d.Id == dto.DonationId,
            cancellationToken);
        if (donation is null) return NotFound();
        // Only a failed donation is rejected, so confirming an already completed one is allowed
        // and reuses its receipt below.
        if (donation.Status == DonationStatus.Failed)
            return BadRequest(new { message = "This donation cannot be confirmed." });

        // Ordinal comparison with the stored order id stops a valid signature for some other order
        // from completing this donation.
        var orderMatches = string.Equals(donation.RazorpayOrderId, dto.RazorpayOrderId, StringComparison.Ordinal);
        if (!orderMatches || !_payments.VerifySignature(dto.RazorpayOrderId,
                dto.RazorpayPaymentId, dto.RazorpaySignature))
            return BadRequest(new { message = "Payment verification failed." });

        await using var transaction = await _db.Database.BeginTransactionAsync(cancellationToken);
        donation.Status = DonationStatus.Completed;
        donation.RazorpayPaymentId = dto.RazorpayPaymentId;

        // An existing receipt for the donation is reused, so a repeated confirmation returns the
        // same receipt number instead of adding a second receipt.
        var receipt = await _db.Receipts.FirstOrDefaultAsync(r => r.DonationId == donation.Id,
            cancellationToken)
            ?? await CreateReceiptAsync(donation, isTest: false, cancellationToken);

        await _db.SaveChangesAsync(cancellationToken);
        await transaction.CommitAsync(cancellationToken);
        return Ok(await CreateReceiptResponseAsync(donation, receipt, isTest: false, cancellationToken));
    }

    [Authorize(Policy = "Permission:donations.view")]
    [HttpGet]
    public async Task<ActionResult<IEnumerable<Donation>>> GetAll()
        => Ok(await _db.Donations.OrderByDescending(d => d.CreatedAt).ToListAsync());

    [Authorize(Policy = "Permission:donations.view")]
    [HttpGet("summary")]
    public async Task<IActionResult> Summary()
    {
        // Only completed donations count, so pending and failed ones are left out of both the
        // total and the count.
        var total = await _db.Donations.Where(d => d.Status == DonationStatus.Completed)
            .SumAsync(d => d.Amount);
        var count = await _db.Donations.Where(d => d.Status == DonationStatus.Completed).CountAsync();
        return Ok(new { totalRaised = total, donations = count });
    }

    [HttpGet("goal-summary")]
    public async Task<IActionResult> GoalSummary(CancellationToken cancellationToken)
    {
        var now = DateTime.UtcNow;
        // The window is the current calendar month in UTC, from its first midnight up to but not
        // including the first midnight of the next month.
        var monthStart = new DateTime(now.Year, now.Month, 1, 0, 0, 0, DateTimeKind.Utc);
        var nextMonthStart = monthStart.AddMonths(1);
        var completedThisMonth = _db.Donations
            .Where(d => d.Status == DonationStatus.Completed &&
                        d.CreatedAt >= monthStart &&
                        d.CreatedAt < nextMonthStart);

        // Casting to decimal? lets a month with no completed donations sum to null, which then
        // becomes 0.
        var totalRaised = await completedThisMonth
            .SumAsync(d => (decimal?)d.Amount, cancellationToken) ?? 0;
        var donations = await completedThisMonth.CountAsync(cancellationToken);

        return Ok(new { totalRaised, donations });
    }

    /// <summary>
    /// Stages a receipt without saving it, so it is persisted only by the caller's next
    /// SaveChangesAsync.
    /// </summary>
    private async Task<Receipt> CreateReceiptAsync(Donation donation, bool isTest, CancellationToken cancellationToken)
    {
        var settings = await _db.NgoSettings.FirstOrDefaultAsync(cancellationToken);
        var receipt = new Receipt
        {
            ReceiptNumber = $"{settings?.ReceiptPrefix ?? "DRAROLIO"}-{(isTest ? "TEST-" : string.Empty)}{DateTime.UtcNow:yyyy}-{donation.Id:D6}",
            DonationId = donation.Id,
            IssuedTo = donation.IsAnonymous ? "Anonymous Donor" : donation.DonorName,
            Amount = donation.Amount,
            Type = ReceiptType.DonationReceipt
        };
        _db.Receipts.Add(receipt);
        return receipt;
    }

    /// <summary>
    /// Builds the JSON body shared by the test and confirm endpoints, adding organization details
    /// from the first settings row, with empty strings for any missing field.
    /// </summary>
    private async Task<object> CreateReceiptResponseAsync(
        Donation donation,
        Receipt receipt,
        bool isTest,
        CancellationToken cancellationToken)
    {
        var settings = await _db.NgoSettings.FirstOrDefaultAsync(cancellationToken);
        var organization = new ReceiptOrganizationResponse(
            settings?.OrgName ?? "Example Relief Trust",
            settings?.Address ?? string.Empty,
            settings?.ContactEmail ?? string.Empty,
            settings?.ContactPhone ?? string.Empty,
            settings?.RegistrationNumber ?? string.Empty);

        return new
        {
            status = donation.Status.ToString(),
            donationId = donation.Id,
            receiptNumber = receipt.ReceiptNumber,
            receiptType = receipt.Type.ToString(),
            issuedTo = receipt.IssuedTo,
            amount = receipt.Amount,
            purpose = donation.Purpose,
            issuedAt = receipt.IssuedAt,
            paymentId = donation.RazorpayPaymentId,
            isTest,
            organization
        };
    }
}
