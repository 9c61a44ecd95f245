/*
 * Lists, creates, updates the status of and deletes events, logging each change to the audit
 * service after it has been saved.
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
public class EventsController : ControllerBase
{
    private readonly AppDbContext _db;
    private readonly IAuditService _audit;
    public EventsController(AppDbContext db, IAuditService audit) { _db = db; _audit = audit; }

    /// <summary>
    /// Events are listed by event date, latest first.
    /// </summary>
    [HttpGet]
    [Authorize(Policy = "Permission:events.view")]
    public async Task<ActionResult<IEnumerable<Event>>> GetAll()
        => Ok(await _db.Events.OrderByDescending(e => e.EventDate).ToListAsync());

    [HttpPost]
    [Authorize(Policy = "Permission:events.manage")]
    public async Task<ActionResult<Event>> Create(CreateEventDto dto)
    {
        var ev = new Event { Title = dto.Title, Description = dto.Description,
            Venue = dto.Venue, EventDate = dto.EventDate, Capacity = dto.Capacity };
        _db.Events.Add(ev);
        // The save assigns ev.Id before it is used as the audit key.
        await _db.SaveChangesAsync();
        await _audit.LogAsync("Create", "Event", ev.Id.ToString(), ev.Title);
        return Ok(ev);
    }

    [HttpPut("{id:int}/status")]
    [Authorize(Policy = "Permission:events.manage")]
    public async Task<IActionResult> UpdateStatus(int id, UpdateEventStatusDto dto)
    {
        var ev = await _db.Events.FindAsync(id);
        if (ev is null) return NotFound();
        // The requested status is written as sent, without checking the current one, and its enum
        // name becomes the audit detail.
        ev.Status = dto.Status;
        await _db.SaveChangesAsync();
        await _audit.LogAsync("StatusChange", "Event", id.ToString(), dto.Status.ToString());
        return Ok(ev);
    }

    [HttpDelete("{id:int}")]
    [Authorize(Policy = "Permission:events.manage")]
    public async Task<IActionResult> Delete(int id)
    {
        var ev = await _db.Events.FindAsync(id);
        // An unknown id returns 404 without an audit entry.
        if (ev is null) return NotFound();
        _db.Events.Remove(ev);
        await _db.SaveChangesAsync();
        await _audit.LogAsync("Delete", "Event", id.ToString(), "");
        return NoContent();
    }
}
