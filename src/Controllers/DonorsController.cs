/*
 * Lists, creates and deletes donor records, and writes each change to the audit log after it has
 * been saved. The list endpoint filters by an optional search term. It then runs a separate query
 * for each donor to total that donor's completed donations, and returns objects that add this
 * total to the stored fields.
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
public class DonorsController : ControllerBase
{
    private readonly AppDbContext _db;
    private readonly IAuditService _audit;
    public DonorsController(AppDbContext db, IAuditService audit) { _db = db; _audit = audit; }

    [HttpGet]
    [Authorize(Policy = "Permission:donors.view")]
    public async Task<ActionResult<IEnumerable<object>>> GetAll([FromQuery] string? search)
    {
        var query = _db.Donors.AsQueryable();
        // A blank or whitespace search returns every donor; otherwise a donor matches when the
        // term appears in the name or the email.
        if (!string.IsNullOrWhiteSpace(search))
            query = query.Where(d => d.Name.Contains(search) || d.Email.Contains(search));

        // Newest donors come first, and the per-donor totals below keep this order.
        var donors = await query.OrderByDescending(d => d.CreatedAt).ToListAsync();
        var results = new List<object>();
        foreach (var donor in donors)
        {
            // Totals are matched by email, not by donor id, so donors sharing an email are credited
            // with each other's donations, and a donor without an email has none.
            var totalDonated = await _db.Donations
                .Where(d => d.Status == DonationStatus.Completed &&
                    d.Email != "" && d.Email == donor.Email)
                .SumAsync(d => (decimal?)d.Amount) ?? 0;
            // The donor is flattened into an anonymous object so the computed total can be
            // returned beside its stored fields.
            results.Add(new
            {
                donor.Id,
                donor.Name,
                donor.Type,
                donor.Email,
                donor.Phone,
                donor.Address,
                donor.PanOrTaxId,
                donor.IsRecurring,
                donor.IsMajorDonor,
                donor.CommunicationPreference,
                donor.Notes,
                donor.CreatedAt,
                TotalDonated = totalDonated
            });
        }
        return Ok(results);
    }

    [HttpPost]
    [Authorize(Policy = "Permission:donors.manage")]
    public async Task<ActionResult<Donor>> Create(CreateDonorDto dto)
    {
        var donor = new Donor
        {
            Name = dto.Name,
            Type = dto.Type,
            Email = dto.Email,
            Phone = dto.Phone,
            Address = dto.Address,
            PanOrTaxId = dto.PanOrTaxId,
            IsRecurring = dto.IsRecurring,
            IsMajorDonor = dto.IsMajorDonor,
            CommunicationPreference = dto.CommunicationPreference,
            Notes = dto.Notes
        };
        _db.Donors.Add(donor);
        // Saving before auditing assigns donor.Id, which is recorded as the audit key together
        // with the donor's name.
        await _db.SaveChangesAsync();
        await _audit.LogAsync("Create", "Donor", donor.Id.ToString(), donor.Name);
        return Ok(donor);
    }

    [HttpDelete("{id:int}")]
    [Authorize(Policy = "Permission:donors.manage")]
    public async Task<IActionResult> Delete(int id)
    {
        var donor = await _db.Donors.FindAsync(id);
        // An unknown id returns 404 and writes no audit entry.
        if (donor is null) return NotFound();
        _db.Donors.Remove(donor);
        // The removal is saved before the audit call, so the audit entry records only a delete
        // that has already happened.
        await _db.SaveChangesAsync();
        // Deleting a donor does not touch donations, since they are linked only by email.
        await _audit.LogAsync("Delete", "Donor", id.ToString(), "");
        return NoContent();
    }
}
