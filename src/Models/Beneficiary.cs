/*
 * Entities for a person the organisation serves and the records tied to them by BeneficiaryId:
 * free-text notes, admissions and discharges. Admissions and discharges keep their whole form as
 * JSON text beside a few separate columns, and a discharge may reference an admission through
 * AdmissionId.
 */
namespace DRAROLIO.ORG.Api.Models;

public class Beneficiary
{
    public int Id { get; set; }
    public string FullName { get; set; } = string.Empty;
    public string? Gender { get; set; }
    public DateTime? DateOfBirth { get; set; }
    public string Phone { get; set; } = string.Empty;
    public string? Address { get; set; }
    public string? GuardianName { get; set; }
    public string? FamilyEconomicInfo { get; set; }
    public string? ConditionNotes { get; set; }
    public string? NeedsAssessment { get; set; }
    public string? ProgramsAssigned { get; set; }
    public string? CaseWorker { get; set; }
    public string? State { get; set; }
    public string? District { get; set; }
    public string? Village { get; set; }
    /// <summary>
    /// There is no initialiser, so a new row gets the enum's zero value unless a status is set.
    /// </summary>
    public BeneficiaryStatus Status { get; set; }
    /// <summary>
    /// Set in UTC when the object is constructed; for a row loaded from the database, EF overwrites
    /// this default with the stored value.
    /// </summary>
    public DateTime RegisteredAt { get; set; } = DateTime.UtcNow;
    /// <summary>
    /// Filled only when notes are loaded with the beneficiary; the default is an empty list rather
    /// than null.
    /// </summary>
    public ICollection<BeneficiaryNote> Notes { get; set; } = new List<BeneficiaryNote>();
}

/// <summary>
/// Has no navigation back to its beneficiary, so a beneficiary serializes with its notes without a
/// cycle.
/// </summary>
public class BeneficiaryNote
{
    public int Id { get; set; }
    public int BeneficiaryId { get; set; }
    public string Note { get; set; } = string.Empty;
    public string CreatedBy { get; set; } = string.Empty;
    public DateTime CreatedAt { get; set; } = DateTime.UtcNow;
}

public class BeneficiaryAdmission
{
    public int Id { get; set; }
    public int BeneficiaryId { get; set; }
    public string RegistrationNumber { get; set; } = string.Empty;
    /// <summary>
    /// An offset time, unlike CreatedAt, which is a UTC DateTime.
    /// </summary>
    public DateTimeOffset AdmissionAt { get; set; }
    /// <summary>
    /// The admission form as raw JSON text.
    /// </summary>
    public string FormDataJson { get; set; } = "{}";
    public DateTime CreatedAt { get; set; } = DateTime.UtcNow;
    public string CreatedBy { get; set; } = string.Empty;
}

public class BeneficiaryDischarge
{
    public int Id { get; set; }
    public int BeneficiaryId { get; set; }
    public int? AdmissionId { get; set; }
    public DateTimeOffset DischargeAt { get; set; }
    public string DischargeReason { get; set; } = string.Empty;
    public string Destination { get; set; } = string.Empty;
    /// <summary>
    /// Defaults to an empty JSON object rather than an empty string.
    /// </summary>
    public string FormDataJson { get; set; } = "{}";
    public DateTime CreatedAt { get; set; } = DateTime.UtcNow;
    public string CreatedBy { get; set; } = string.Empty;
}
