/*
 * Holds integer-backed enums for the roles, statuses and types of the domain models, each with
 * explicit values so stored numbers stay stable.
 */
namespace DRAROLIO.ORG.Api.Models;

/// <summary>
/// UsersController keeps a user's role as a string checked against the Roles table, not as this
/// enum.
/// </summary>
public enum AdminRole
{
    SuperAdmin = 0,
    NgoAdmin = 1,
    FinanceAdmin = 2,
    ProgramManager = 3,
    VolunteerCoordinator = 4,
    ContentManager = 5,
    Auditor = 6,
    ReadOnly = 7
}

/// <summary>
/// The two aliases share values with Applied and UnderReview, so parsing "Pending" yields 0, and
/// formatting 0 may print either name.
/// </summary>
public enum BeneficiaryStatus
{
    Applied = 0,
    UnderReview = 1,
    Active = 2,
    Inactive = 3,
    Closed = 4,

    /// <summary>
    /// Names that UpdateStatus uses for the two states before admission.
    /// </summary>
    Pending = Applied,
    Approved = UnderReview
}

public enum CampaignStatus
{
    Draft = 0,
    Active = 1,
    Completed = 2,
    Archived = 3
}

public enum DonationStatus
{
    Pending = 0,
    Completed = 1,
    Failed = 2
}

public enum DonorType
{
    Individual = 0,
    Organization = 1
}

public enum EventStatus
{
    Upcoming = 0,
    Ongoing = 1,
    Completed = 2,
    Cancelled = 3
}

public enum ExpenseStatus
{
    Pending = 0,
    Approved = 1,
    Rejected = 2,
    Paid = 3
}

public enum ProjectStatus
{
    Planned = 0,
    Active = 1,
    OnHold = 2,
    Completed = 3
}

public enum ReceiptType
{
    DonationReceipt = 0,
    TaxReceipt = 1
}

/// <summary>
/// UpdateStatus in VolunteersController parses these names from request text, so renaming a member
/// changes which input it accepts.
/// </summary>
public enum VolunteerStatus
{
    New = 0,
    Contacted = 1,
    Onboarded = 2,
    Declined = 3
}
