/*
 * Program entities: events, projects and expenses, each with its own status enum. An expense may
 * belong to a project, and deleting that project makes the database set ProjectId to null, as
 * AppDbContext configures.
 */
namespace DRAROLIO.ORG.Api.Models;

public class Event
{
    public int Id { get; set; }
    public string Title { get; set; } = string.Empty;
    public string? Description { get; set; }
    public string? Venue { get; set; }
    public DateTime EventDate { get; set; }
    public int Capacity { get; set; }
    public EventStatus Status { get; set; }
}

public class Project
{
    public int Id { get; set; }
    public string Name { get; set; } = string.Empty;
    public string? ParentProgram { get; set; }
    public string? Description { get; set; }
    public string? Location { get; set; }
    public string? ManagerName { get; set; }
    /// <summary>
    /// Stored as decimal(18,2) under the context's convention, so 150000.50 is kept exactly.
    /// </summary>
    public decimal Budget { get; set; }
    public int BeneficiaryCount { get; set; }
    public DateTime? StartDate { get; set; }
    public DateTime? EndDate { get; set; }
    public ProjectStatus Status { get; set; }
    public DateTime CreatedAt { get; set; } = DateTime.UtcNow;
}

/// <summary>
/// Project has no list of expenses, so an expense serializes with its project without a cycle.
/// </summary>
public class Expense
{
    public int Id { get; set; }
    public string Title { get; set; } = string.Empty;
    public string? Category { get; set; }
    public decimal Amount { get; set; }
    public DateTime Date { get; set; }
    /// <summary>
    /// Nullable so that the SetNull delete rule can clear it.
    /// </summary>
    public int? ProjectId { get; set; }
    public Project? Project { get; set; }
    public string? RequestedBy { get; set; }
    public string? ApprovedBy { get; set; }
    public string? Notes { get; set; }
    public ExpenseStatus Status { get; set; }
}
