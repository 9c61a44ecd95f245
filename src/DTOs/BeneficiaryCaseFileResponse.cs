/*
 * Defines the response shape for one beneficiary's case file, combining personal details with
 * read-only lists of admissions, discharges and case notes.
 */
namespace DRAROLIO.ORG.Api.DTOs;

/// <summary>
/// FullName, Status and RegisteredAt are non-nullable, while the other personal fields may be null.
/// </summary>
public sealed record BeneficiaryCaseFileResponse(
    int Id,
    string FullName,
    string? Gender,
    DateTimeOffset? DateOfBirth,
    string? Phone,
    string? Address,
    string? GuardianName,
    string? CaseWorker,
    string Status,
    DateTimeOffset RegisteredAt,
    IReadOnlyList<BeneficiaryAdmissionResponse> Admissions,
    IReadOnlyList<BeneficiaryDischargeResponse> Discharges,
    IReadOnlyList<BeneficiaryCaseNoteResponse> Notes
);
