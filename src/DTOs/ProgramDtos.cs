/*
 * Request bodies for creating events, expenses and projects and for changing their status; each
 * create record carries its entity's fields except the id, the status and any creation time.
 */
using DRAROLIO.ORG.Api.Models;

namespace DRAROLIO.ORG.Api.DTOs;

public record CreateEventDto(
    string Title,
    string? Description,
    string? Venue,
    DateTime EventDate,
    int Capacity
);

public record UpdateEventStatusDto(EventStatus Status);

public record CreateExpenseDto(
    string Title,
    string? Category,
    decimal Amount,
    DateTime Date,
    int? ProjectId,
    string? RequestedBy,
    string? Notes
);

/// <summary>
/// The tests expect the ApprovedBy given here to be ignored in favour of the signed-in user's name.
/// </summary>
public record UpdateExpenseStatusDto(ExpenseStatus Status, string? ApprovedBy);

public record CreateProjectDto(
    string Name,
    string? ParentProgram,
    string? Description,
    string? Location,
    string? ManagerName,
    decimal Budget,
    int BeneficiaryCount,
    DateTime? StartDate,
    DateTime? EndDate
);

public record UpdateProjectStatusDto(ProjectStatus Status);
