using System.Data;
using System.Text;
using System.Text.Json;
using DRAROLIO.ORG.Api.Data;
using DRAROLIO.ORG.Api.DTOs;
using DRAROLIO.ORG.Api.Models;
using Microsoft.EntityFrameworkCore;

namespace DRAROLIO.ORG.Api.Services;

/// <summary>
/// Holds the case-file reads and the two status moves: admission takes Applied or UnderReview to
/// Active, and discharge takes Active to Closed.
/// </summary>
public sealed class BeneficiaryWorkflowService(AppDbContext db) : IBeneficiaryWorkflowService
{
    /// <summary>
    /// Upper limit on a form's size once encoded as UTF-8. 512,000 bytes is 500 KiB.
    /// </summary>
    private const int MaximumFormBytes = 512_000;

    public async Task<BeneficiaryAdmissionResponse?> GetAdmissionAsync(
        int beneficiaryId, int admissionId, CancellationToken cancellationToken)
    {
        // Both ids must match, so an admission that belongs to another beneficiary returns null,
        // the same as a missing one.
        var admission = await db.BeneficiaryAdmissions.AsNoTracking()
            .FirstOrDefaultAsync(item =>
                item.BeneficiaryId == beneficiaryId && item.Id == admissionId, cancellationToken);
        return admission is null ? null : ToResponse(admission);
    }

    public async Task<BeneficiaryDischargeResponse?> GetDischargeAsync(
        int beneficiaryId, int dischargeId, CancellationToken cancellationToken)
    {
        var discharge = await db.BeneficiaryDischarges.AsNoTracking()
            .FirstOrDefaultAsync(item =>
                item.BeneficiaryId == beneficiaryId && item.Id == dischargeId, cancellationToken);
        return discharge is null ? null : ToResponse(discharge);
    }

    /// <summary>
    /// Returns null when the beneficiary does not exist. Admissions, discharges and notes are each
    /// returned newest first.
    /// </summary>
    public async Task<BeneficiaryCaseFileResponse?> GetCaseFileAsync(
        int beneficiaryId, CancellationToken cancellationToken)
    {
        var beneficiary = await db.Beneficiaries.AsNoTracking()
            .Include(item => item.Notes)
            .FirstOrDefaultAsync(item => item.Id == beneficiaryId, cancellationToken);
        if (beneficiary is null) return null;

        var admissions = await db.BeneficiaryAdmissions.AsNoTracking()
            .Where(item => item.BeneficiaryId == beneficiaryId)
            .OrderByDescending(item => item.AdmissionAt)
            .ToListAsync(cancellationToken);
        var discharges = await db.BeneficiaryDischarges.AsNoTracking()
            .Where(item => item.BeneficiaryId == beneficiaryId)
            .OrderByDescending(item => item.DischargeAt)
            .ToListAsync(cancellationToken);

        // Stored DateTime values are read as UTC. DateOfBirth stays null when it is unset.
        return new BeneficiaryCaseFileResponse(
            beneficiary.Id,
            beneficiary.FullName,
            beneficiary.Gender,
            beneficiary.DateOfBirth is null ? null : ToOffset(beneficiary.DateOfBirth.Value),
            beneficiary.Phone,
            beneficiary.Address,
            beneficiary.GuardianName,
            beneficiary.CaseWorker,
            beneficiary.Status.ToString(),
            ToOffset(beneficiary.RegisteredAt),
            admissions.Select(ToResponse).ToArray(),
            discharges.Select(ToResponse).ToArray(),
            beneficiary.Notes
                .OrderByDescending(note => note.CreatedAt)
                .Select(note => new BeneficiaryCaseNoteResponse(
                    note.Id,
                    note.Note,
                    note.CreatedBy,
                    ToOffset(note.CreatedAt)))
                .ToArray());
    }

    public async Task<BeneficiaryAdmissionResponse> CreateAdmissionAsync(
        int beneficiaryId,
        CreateBeneficiaryAdmissionRequest request,
        CancellationToken cancellationToken)
    {
        // An unset field ends up as the type's default value, which is rejected here.
        if (request.AdmissionAt == default)
            throw new ArgumentException("Admission date and time are required.");
        // The body is validated before the transaction opens, so malformed input is rejected
        // without touching the database.
        ValidateFormData(request.FormData, "Admission");
        ValidateAdmissionData(request.FormData);

        // With Serializable isolation, the status check, the registration-number lookup and the
        // write see one consistent view. Two concurrent admissions cannot both pass the checks and
        // commit.
        await using var transaction = await db.Database.BeginTransactionAsync(
            IsolationLevel.Serializable, cancellationToken);
        var beneficiary = await db.Beneficiaries
            .FirstOrDefaultAsync(item => item.Id == beneficiaryId, cancellationToken)
            ?? throw new KeyNotFoundException("Beneficiary was not found.");
        // Active and Closed beneficiaries cannot be admitted. This is the only path to Active in
        // this service.
        if (beneficiary.Status is not (BeneficiaryStatus.Applied or BeneficiaryStatus.UnderReview))
        {
            throw new InvalidOperationException(
                "Admission is allowed only for Applied or UnderReview beneficiaries.");
        }

        // Null or whitespace becomes empty, and the uniqueness check is skipped then, so any
        // number of admissions may be stored without a number. Values are compared after trimming,
        // so " A1 " collides with "A1".
        var registrationNumber = request.RegistrationNumber?.Trim() ?? string.Empty;
        if (!string.IsNullOrWhiteSpace(registrationNumber) &&
            await db.BeneficiaryAdmissions.AnyAsync(
                item => item.RegistrationNumber == registrationNumber, cancellationToken))
        {
            throw new InvalidOperationException("This registration number is already in use.");
        }

        var admission = new BeneficiaryAdmission
        {
            BeneficiaryId = beneficiaryId,
            RegistrationNumber = registrationNumber,
            AdmissionAt = request.AdmissionAt,
            FormDataJson = request.FormData.GetRawText()
        };
        // The status change and the insert go through one SaveChanges inside the transaction, so
        // they persist together or not at all.
        beneficiary.Status = BeneficiaryStatus.Active;
        db.BeneficiaryAdmissions.Add(admission);
        await db.SaveChangesAsync(cancellationToken);
        await transaction.CommitAsync(cancellationToken);
        return ToResponse(admission);
    }

    public async Task<BeneficiaryDischargeResponse> CreateDischargeAsync(
        int beneficiaryId,
        CreateBeneficiaryDischargeRequest request,
        CancellationToken cancellationToken)
    {
        if (request.DischargeAt == default)
            throw new ArgumentException("Discharge date and time are required.");
        // The reason and destination must contain non-whitespace text, and they are trimmed before
        // they are stored.
        if (string.IsNullOrWhiteSpace(request.DischargeReason))
            throw new ArgumentException("Discharge reason is required.");
        if (string.IsNullOrWhiteSpace(request.Destination))
            throw new ArgumentException("Discharge destination is required.");
        ValidateFormData(request.FormData, "Discharge");

        await using var transaction = await db.Database.BeginTransactionAsync(
            IsolationLevel.Serializable, cancellationToken);
        var beneficiary = await db.Beneficiaries
            .FirstOrDefaultAsync(item => item.Id == beneficiaryId, cancellationToken)
            ?? throw new KeyNotFoundException("Beneficiary was not found.");
        if (beneficiary.Status != BeneficiaryStatus.Active)
            throw new InvalidOperationException("Only an Active beneficiary can be discharged.");

        // Links to the latest admission by AdmissionAt. With no admission at all, the discharge is
        // still created, with a null AdmissionId.
        var admission = await db.BeneficiaryAdmissions
            .Where(item => item.BeneficiaryId == beneficiaryId)
            .OrderByDescending(item => item.AdmissionAt)
            .FirstOrDefaultAsync(cancellationToken);
        // Only one discharge is allowed per linked admission. This check does not run when there
        // is no admission.
        if (admission is not null && await db.BeneficiaryDischarges.AnyAsync(
            item => item.AdmissionId == admission.Id, cancellationToken))
        {
            throw new InvalidOperationException(
                "This admission already has a discharge record.");
        }

        var discharge = new BeneficiaryDischarge
        {
            BeneficiaryId = beneficiaryId,
            AdmissionId = admission?.Id,
            DischargeAt = request.DischargeAt,
            DischargeReason = request.DischargeReason.Trim(),
            Destination = request.Destination.Trim(),
            FormDataJson = request.FormData.GetRawText()
        };
        beneficiary.Status = BeneficiaryStatus.Closed;
        db.BeneficiaryDischarges.Add(discharge);
        await db.SaveChangesAsync(cancellationToken);
        await transaction.CommitAsync(cancellationToken);
        return ToResponse(discharge);
    }

    private static void ValidateFormData(JsonElement formData, string formName)
    {
        if (formData.ValueKind != JsonValueKind.Object)
            throw new ArgumentException($"{formName} form data must be a JSON object.");
        // Counts bytes, not chars: 400,000 chars that each take two bytes in UTF-8 make 800,000
        // bytes and fail.
        if (Encoding.UTF8.GetByteCount(formData.GetRawText()) > MaximumFormBytes)
            throw new ArgumentException($"{formName} form data exceeds the allowed size.");
    }

    /// <summary>
    /// Collects every problem before throwing, so the caller gets all the messages in one response.
    /// </summary>
    private static void ValidateAdmissionData(JsonElement formData)
    {
        var errors = new List<string>();
        // Only JSON true passes. The string "true" and the number 1 both fail.
        if (!formData.TryGetProperty("declarationAccepted", out var consent) ||
            consent.ValueKind != JsonValueKind.True)
        {
            errors.Add("Consent/declaration must be acknowledged.");
        }

        // A missing property, a non-array value or an empty array all fail. The array's elements
        // are not checked.
        if (!formData.TryGetProperty("immediateRisks", out var immediateRisks) ||
            immediateRisks.ValueKind != JsonValueKind.Array ||
            immediateRisks.GetArrayLength() == 0)
        {
            errors.Add("Record at least one immediate-risk assessment.");
        }

        var familyContactAvailable = GetString(formData, "familyContactAvailable");
        // The match is exact and case-sensitive, so "yes" does not require a guardian name.
        if (familyContactAvailable == "Yes" &&
            string.IsNullOrWhiteSpace(GetString(formData, "guardianName")))
        {
            errors.Add("Enter a guardian name when family contact is available.");
        }

        // Checked only when present as a string. "12AB" and "" pass, while "12345" and "12-AB"
        // fail.
        if (formData.TryGetProperty("otherIdLast4", out var otherIdLast4) &&
            otherIdLast4.ValueKind == JsonValueKind.String)
        {
            var value = otherIdLast4.GetString() ?? string.Empty;
            if (value.Length > 4 || value.Any(character => !char.IsLetterOrDigit(character)))
                errors.Add("Store only the last four letters or digits of an identity number.");
        }

        if (errors.Count > 0) throw new WorkflowValidationException(errors);
    }

    /// <summary>
    /// Returns null when the property is missing or is not a JSON string.
    /// </summary>
    private static string? GetString(JsonElement data, string propertyName) =>
        data.TryGetProperty(propertyName, out var value) && value.ValueKind == JsonValueKind.String
            ? value.GetString()
            : null;

    private static BeneficiaryAdmissionResponse ToResponse(BeneficiaryAdmission admission) => new(
        admission.Id,
        admission.BeneficiaryId,
        admission.RegistrationNumber,
        admission.AdmissionAt,
        ParseFormData(admission.FormDataJson),
        ToOffset(admission.CreatedAt),
        admission.CreatedBy);

    private static BeneficiaryDischargeResponse ToResponse(BeneficiaryDischarge discharge) => new(
        discharge.Id,
        discharge.BeneficiaryId,
        discharge.AdmissionId,
        discharge.DischargeAt,
        discharge.DischargeReason,
        discharge.Destination,
        ParseFormData(discharge.FormDataJson),
        ToOffset(discharge.CreatedAt),
        discharge.CreatedBy);

    /// <summary>
    /// Throws if the stored text is not valid JSON. Clone makes the element usable on its own,
    /// apart from the parsed document.
    /// </summary>
    private static JsonElement ParseFormData(string formData) =>
        JsonDocument.Parse(formData).RootElement.Clone();

    /// <summary>
    /// Marks the value as UTC without shifting its clock time, which gives an offset of zero.
    /// </summary>
    private static DateTimeOffset ToOffset(DateTime value) =>
        new(DateTime.SpecifyKind(value, DateTimeKind.Utc));
}
