/*
 * Serves expense records over HTTP: a list with an optional status filter, creation that also
 * queues a pending-approval notification, a status change that records the caller as approver, and
 * a summary of totals. The class-level expenses.view policy applies to every action, and create
 * and status change also need their own policies, since ASP.NET Core requires both the class and
 * method policies to pass. Each write is saved through the shared AppDbContext first, and only
 * then is it recorded with IAuditService.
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
[Authorize(Policy = "Permission:expenses.view")]
public class ExpensesController : ControllerBase
{
    private readonly AppDbContext _db;
    private readonly IAuditService _audit;

    public ExpensesController(AppDbContext db, IAuditService audit) { _db = db; _audit = audit; }

    [HttpGet]
    public async Task<ActionResult<IEnumerable<Expense>>> GetAll([FromQuery] ExpenseStatus? status)
    {
        // Project is loaded eagerly so each expense comes back with its project, and the query
        // stays deferred so the optional filter can be added before it runs.
        var q = _db.Expenses.Include(e => e.Project).AsQueryable();
        if (status.HasValue) q = q.Where(e => e.Status == status.Value);
        // Newest Date first; with no status given, every expense is returned.
        return Ok(await q.OrderByDescending(e => e.Date).ToListAsync());
    }

    [HttpPost]
    [Authorize(Policy = "Permission:expenses.create")]
    public async Task<ActionResult<Expense>> Create(CreateExpenseDto dto)
    {
        var expense = new Expense
        {
            Title = dto.Title, Category = dto.Category, Amount = dto.Amount,
            Date = dto.Date, ProjectId = dto.ProjectId,
            RequestedBy = dto.RequestedBy, Notes = dto.Notes
        };
        _db.Expenses.Add(expense);
        // This save must come first because expense.Id is only assigned by the database on save,
        // and the notification's RelatedId needs it.
        await _db.SaveChangesAsync();

        // The notification points back to the expense through RelatedEntity and RelatedId, and its
        // message shows the title and amount, so a title of Tents produces text starting with
        // "Expense pending approval: Tents".
        _db.Notifications.Add(new Notification
        {
            Type = "PendingExpense",
            Message = $"Expense pending approval: {expense.Title} (₹{expense.Amount})",
            RelatedEntity = "Expense", RelatedId = expense.Id
        });
        // This is a separate save, so if it fails the expense is already stored without its
        // notification.
        await _db.SaveChangesAsync();

        await _audit.LogAsync("Create", "Expense", expense.Id.ToString(), expense.Title);
        return Ok(expense);
    }

    [HttpPut("{id:int}/status")]
    [Authorize(Policy = "Permission:expenses.approve")]
    public async Task<IActionResult> UpdateStatus(int id, UpdateExpenseStatusDto dto)
    {
        var expense = await _db.Expenses.FindAsync(id);
        if (expense is null) return NotFound();
        expense.Status = dto.Status;
        // ApprovedBy is set whatever the new status is, so a rejection also records the caller,
        // and it becomes null when the identity has no name.
        expense.ApprovedBy = User.Identity?.Name;
        await _db.SaveChangesAsync();
        await _audit.LogAsync("StatusChange", "Expense", id.ToString(), $"{dto.Status} by {expense.ApprovedBy}");
        return Ok(expense);
    }

    // GET /api/expenses/summary
    [HttpGet("summary")]
    [Authorize(Policy = "Permission:expenses.view")]
    public async Task<IActionResult> Summary()
    {
        // Both Approved and Paid count as approved, and the cast to decimal? lets an empty set sum
        // to null instead of throwing, which ?? then turns into 0.
        var totalApproved = await _db.Expenses
            .Where(e => e.Status == ExpenseStatus.Approved || e.Status == ExpenseStatus.Paid)
            .SumAsync(e => (decimal?)e.Amount) ?? 0m;
        var pendingCount = await _db.Expenses.CountAsync(e => e.Status == ExpenseStatus.Pending);
        return Ok(new { totalApproved, pendingCount });
    }
}
