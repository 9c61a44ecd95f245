/*
 * Reads and writes the organisation settings kept in the NgoSettings table, always using the first
 * row found. Reading never creates a row. Updating creates the row on first use, overwrites every
 * field from the request and then writes an audit entry.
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
public class SettingsController : ControllerBase
{
    private readonly AppDbContext _db;
    private readonly IAuditService _audit;

    public SettingsController(AppDbContext db, IAuditService audit)
    {
        _db = db;
        _audit = audit;
    }

    [HttpGet]
    [Authorize(Policy = "Permission:settings.view")]
    public async Task<ActionResult<NgoSetting>> Get()
    {
        var settings = await _db.NgoSettings.FirstOrDefaultAsync();
        // When no row exists yet, an unsaved default instance is returned, so callers always get
        // an object.
        return Ok(settings ?? new NgoSetting());
    }

    [HttpPut]
    [Authorize(Policy = "Permission:settings.manage")]
    public async Task<ActionResult<NgoSetting>> Update(UpdateSettingsDto dto)
    {
        var settings = await _db.NgoSettings.FirstOrDefaultAsync();
        // Adding the new entity here lets the same SaveChangesAsync insert it rather than update
        // it.
        if (settings == null)
        {
            settings = new NgoSetting();
            _db.NgoSettings.Add(settings);
        }

        // Every field is copied, so a value the request leaves out replaces the stored one with
        // whatever the DTO holds.
        settings.OrgName = dto.OrgName;
        settings.LogoUrl = dto.LogoUrl;
        settings.ContactEmail = dto.ContactEmail;
        settings.ContactPhone = dto.ContactPhone;
        settings.Address = dto.Address;
        settings.RegistrationNumber = dto.RegistrationNumber;
        settings.Currency = dto.Currency;
        settings.TimeZone = dto.TimeZone;
        settings.DateFormat = dto.DateFormat;
        settings.ReceiptPrefix = dto.ReceiptPrefix;

        await _db.SaveChangesAsync();
        // The audit target id is the fixed string "1", whatever key the stored row has.
        await _audit.LogAsync("Update", "Settings", "1", "");
        return Ok(settings);
    }
}
