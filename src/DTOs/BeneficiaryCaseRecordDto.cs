/*
 * Request and response shapes for a beneficiary's admission and discharge records and case notes.
 * Request types carry length and required-value attributes. FormData stays a raw JsonElement, so
 * form contents pass through without a fixed schema.
 */
using System.Text.Json;

namespace DRAROLIO.ORG.Api.DTOs;

public sealed record CreateBeneficiaryAdmissionRequest()
{
    /// <summary>
    /// Not marked Required and defaults to an empty string, so an omitted registration number
    /// arrives as empty rather than null.
    /// </summary>
    [System.ComponentModel.DataAnnotations.StringLength(80)]
    public string RegistrationNumber { get; init; } = string.Empty;

    [System.ComponentModel.DataAnnotations.Required]
    public DateTimeOffset AdmissionAt { get; init; }

    [System.ComponentModel.DataAnnotations.Required]
    public required JsonElement FormData { get; init; }
}

public sealed record CreateBeneficiaryDischargeRequest
{
    [System.ComponentModel.DataAnnotations.Required]
    public DateTimeOffset DischargeAt { get; init; }

    [System.ComponentModel.DataAnnotations.Required]
    [System.ComponentModel.DataAnnotations.StringLength(160)]
    public required string DischargeReason { get; init; }

    [System.ComponentModel.DataAnnotations.Required]
    [System.ComponentModel.DataAnnotations.StringLength(300)]
    public required string Destination { get; init; }

    [System.ComponentModel.DataAnnotations.Required]
    public required JsonElement FormData { get; init; }
}

public record AddBeneficiaryNoteDto(string Note);

public sealed record BeneficiaryAdmissionResponse(
    int Id,
    int BeneficiaryId,
    string RegistrationNumber,
    DateTimeOffset AdmissionAt,
    JsonElement FormData,
    DateTimeOffset CreatedAt,
    string CreatedBy);

/// <summary>
/// AdmissionId is nullable, so a discharge need not be linked to an admission record.
/// </summary>
public sealed record BeneficiaryDischargeResponse(
    int Id,
    int BeneficiaryId,
    int? AdmissionId,
    DateTimeOffset DischargeAt,
    string DischargeReason,
    string Destination,
    JsonElement FormData,
    DateTimeOffset CreatedAt,
    string CreatedBy);

/// <summary>
/// Carries the note text with the author and time it was created.
/// </summary>
public sealed record BeneficiaryCaseNoteResponse(
    int Id,
    string Note,
    string CreatedBy,
    DateTimeOffset CreatedAt);
