/*
 * Lets clients read and acknowledge notifications, such as the ones queued when an expense is
 * created. There is no class-level policy: listing needs notifications.view, and marking one or
 * all as read needs notifications.manage. Notifications are not filtered by user, so IsRead is
 * shared by everyone who sees them.
 */
using DRAROLIO.ORG.Api.Data;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;

namespace DRAROLIO.ORG.Api.Controllers;

[ApiController]
[Route("api/[controller]")]
public class NotificationsController : ControllerBase
{
    private readonly AppDbContext _db;
    public NotificationsController(AppDbContext db) => _db = db;

    [HttpGet]
    [Authorize(Policy = "Permission:notifications.view")]
    public async Task<IActionResult> GetAll([FromQuery] bool unreadOnly = false)
    {
        var query = _db.Notifications.AsQueryable();
        if (unreadOnly) query = query.Where(n => !n.IsRead);
        // Only the 100 newest are returned, newest first, whether or not unreadOnly is set.
        var list = await query.OrderByDescending(n => n.CreatedAt).Take(100).ToListAsync();
        return Ok(list);
    }

    [HttpPut("{id:int}/read")]
    [Authorize(Policy = "Permission:notifications.manage")]
    public async Task<IActionResult> MarkRead(int id)
    {
        var notification = await _db.Notifications.FindAsync(id);
        if (notification is null) return NotFound();
        notification.IsRead = true;
        await _db.SaveChangesAsync();
        return Ok(notification);
    }

    [HttpPut("read-all")]
    [Authorize(Policy = "Permission:notifications.manage")]
    public async Task<IActionResult> MarkAllRead()
    {
        // Every unread row is loaded and flipped in memory, and one SaveChangesAsync writes them
        // all; when nothing is unread it still returns 204.
        var unread = await _db.Notifications.Where(n => !n.IsRead).ToListAsync();
        unread.ForEach(notification => notification.IsRead = true);
        await _db.SaveChangesAsync();
        return NoContent();
    }
}
