/*
 * Defines permission code strings that the controllers join to "Permission:" to name authorization
 * policies. For example, UsersView becomes "Permission:users.view".
 */
namespace DRAROLIO.ORG.Api.Security;

/// <summary>
/// Canonical permission codes enforced by role-based API authorization.
/// </summary>
public static class AppPermissions
{
    /// <summary>
    /// These are compile-time constants baked into attribute arguments, so changing a value renames
    /// the policy every controller asks for.
    /// </summary>
    public const string DashboardView = "dashboard.view";

    public const string BeneficiariesView = "beneficiaries.view";
    public const string BeneficiariesManage = "beneficiaries.manage";

    public const string DonorsView = "donors.view";
    public const string DonorsManage = "donors.manage";

    public const string CampaignsView = "campaigns.view";
    public const string CampaignsManage = "campaigns.manage";

    public const string ProjectsView = "projects.view";
    public const string ProjectsManage = "projects.manage";

    public const string EventsView = "events.view";
    public const string EventsManage = "events.manage";

    public const string DonationsView = "donations.view";

    public const string ExpensesView = "expenses.view";
    public const string ExpensesCreate = "expenses.create";
    /// <summary>
    /// Expenses separates creating from approving instead of a single manage code.
    /// </summary>
    public const string ExpensesApprove = "expenses.approve";

    public const string ReceiptsView = "receipts.view";
    public const string ReceiptsManage = "receipts.manage";

    public const string VolunteersView = "volunteers.view";
    public const string VolunteersManage = "volunteers.manage";

    public const string MessagesView = "messages.view";
    public const string MessagesManage = "messages.manage";

    public const string NotificationsView = "notifications.view";
    public const string NotificationsManage = "notifications.manage";

    public const string BlogView = "blog.view";
    public const string BlogManage = "blog.manage";

    public const string SettingsView = "settings.view";
    public const string SettingsManage = "settings.manage";

    /// <summary>
    /// Audit logs have a view code only.
    /// </summary>
    public const string AuditLogsView = "audit-logs.view";

    public const string UsersView = "users.view";
    public const string UsersManage = "users.manage";

    public const string RolesView = "roles.view";
    public const string RolesManage = "roles.manage";

    /// <summary>
    /// Guards the social posts admin status endpoint, while the manage code below guards sync and
    /// publish.
    /// </summary>
    public const string SocialUpdatesView = "social-updates.view";
    public const string SocialUpdatesManage = "social-updates.manage";

    public const string ReportsView = "reports.view";
    /// <summary>
    /// Reports pair viewing with exporting, not managing.
    /// </summary>
    public const string ReportsExport = "reports.export";

    public const string InventoryView = "inventory.view";
    public const string InventoryManage = "inventory.manage";

    /// <summary>
    /// Emailing has a single use code with no view/manage split.
    /// </summary>
    public const string EmailingUse = "emailing.use";
}
