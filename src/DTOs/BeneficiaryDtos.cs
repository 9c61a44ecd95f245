/*
 * Request bodies for registering a beneficiary, carrying a Beneficiary's fields except id, status,
 * registration time and notes, and for setting its status alone.
 */
using DRAROLIO.ORG.Api.Models;

namespace DRAROLIO.ORG.Api.DTOs;

public record CreateBeneficiaryDto(
    string FullName,
    string? Gender,
    DateTime? DateOfBirth,
    string Phone,
    string? Address,
    string? GuardianName,
    string? FamilyEconomicInfo,
    string? ConditionNotes,
    string? NeedsAssessment,
    string? ProgramsAssigned,
    string? CaseWorker,
    string? State,
    string? District,
    string? Village
);

public record UpdateBeneficiaryStatusDto(BeneficiaryStatus Status);
