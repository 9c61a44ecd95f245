/*
 * Lists issued receipts and generates one tax receipt per completed donation. Listing adds the
 * organisation details from the first NgoSettings row to every receipt. Generation checks, in
 * order, that the donation exists, that it is completed and that it has no receipt yet. Only then
 * does it build a sequential receipt number, save the receipt and audit it.
 */
using DRAROLIO.ORG.Api.Data;
using DRAROLIO.ORG.Api.DTOs;
using DRAROLIO.ORG.Api.Models;
using DRAROLIO.ORG.Api.Services;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;

namespace DRAROLIO.ORG.Api.Controllers;

[ApiController]
[Route("api/[controller]")]
public class ReceiptsController : ControllerBase
{
    private readonly AppDbContext _db;
    private readonly IAuditService _audit;

    public ReceiptsController(AppDbContext db, IAuditService audit) { _db = db; _audit = audit; }

    // GET /api/receipts
    [HttpGet]
    [Authorize(Policy = "Permission:receipts.view")]
    public async Task<IActionResult> GetAll()
    {
        // When no settings row exists, the organisation name falls back to the fixed literal and
        // the other fields to empty strings.
        var settings = await _db.NgoSettings.FirstOrDefaultAsync();
        // This object is built once and shared by every receipt in the response.
        var organization = new ReceiptOrganizationResponse(
            settings?.OrgName ?? "Sample Welfare Trust",
            settings?.Address ?? string.Empty,
            settings?.ContactEmail ?? string.Empty,
            settings?.ContactPhone ?? string.Empty,
            settings?.RegistrationNumber ?? string.Empty);

        var receipts = await _db.Receipts
            .Include(r => r.Donation)
            .OrderByDescending(r => r.IssuedAt)
            .ToListAsync();

        // The projection sends Type as its enum name, and IsTest is true only when the receipt
        // number contains "-TEST-", matched ordinally and so case-sensitively.
        return Ok(receipts.Select(receipt => new
        {
            receipt.Id,
            receipt.ReceiptNumber,
            receipt.DonationId,
            receipt.Donation,
            receipt.IssuedTo,
            receipt.Amount,
            Type = receipt.Type.ToString(),
            receipt.IssuedAt,
            IsTest = receipt.ReceiptNumber.Contains("-TEST-", StringComparison.Ordinal),
            Organization = organization
        }));
    }

    // POST /api/receipts/generate/{donationId}
    [HttpPost("generate/{donationId:int}")]
    [Authorize(Policy = "Permission:receipts.manage")]
    public async Task<IActionResult> Generate(int donationId)
    {
        var donation = await _db.Donations.FindAsync(donationId);
        if (donation is null) return NotFound(new { error = "Donation not found." });
        // Only Completed donations get receipts; any other status returns 400 before the duplicate
        // check runs.
        if (donation.Status != DonationStatus.Completed)
            return BadRequest(new { error = "Only completed donations can be issued a receipt." });

        // This keeps at most one receipt per donation as far as this endpoint is concerned.
        var exists = await _db.Receipts.AnyAsync(r => r.DonationId == donationId);
        if (exists) return BadRequest(new { error = "A receipt already exists for this donation." });

        // When there is no settings row, a new NgoSetting supplies ReceiptPrefix.
        var settings = await _db.NgoSettings.FirstOrDefaultAsync() ?? new NgoSetting();
        // The sequence counts all receipts of every year, plus one, so with prefix R and 41
        // existing receipts the number is R-(current UTC year)-00042; D5 pads to five digits and
        // longer counts simply grow wider.
        var count = await _db.Receipts.CountAsync() + 1;
        var receiptNumber = $"{settings.ReceiptPrefix}-{DateTime.UtcNow:yyyy}-{count:D5}";

        var receipt = new Receipt
        {
            ReceiptNumber = receiptNumber,
            DonationId = donationId,
            IssuedTo = donation.IsAnonymous ? "Anonymous Donor" : donation.DonorName,
            Amount = donation.Amount,
            Type = ReceiptType.TaxReceipt
        };
        _db.Receipts.Add(receipt);
        // Saving assigns receipt.Id, which the audit entry uses along with the receipt number.
        await _db.SaveChangesAsync();
        await _audit.LogAsync("Generate", "Receipt", receipt.Id.ToString(), receiptNumber);

        return Ok(receipt);
    }
}
