/*
 * Names the permission-based authorization policies as constant strings, each being the shared
 * prefix followed by a dotted key made of an area and an action such as view, manage, create or
 * approve. Because they are const, the names can be used where C# needs compile-time constants,
 * such as attribute arguments, while For builds the same form of name from any key at run time.
 */
using Microsoft.AspNetCore.Authorization;

namespace DRAROLIO.ORG.Api.Security;

public static class PermissionPolicies
{
    /// <summary>
    /// Every constant and For use this prefix, so passing a listed key to For gives exactly the
    /// value of its constant.
    /// </summary>
    private const string Prefix = "Permission:";

    public const string DashboardView = Prefix + "dashboard.view";
    public const string BeneficiariesView = Prefix + "beneficiaries.view";
    public const string BeneficiariesManage = Prefix + "beneficiaries.manage";
    public const string DonorsView = Prefix + "donors.view";
    public const string DonorsManage = Prefix + "donors.manage";
    public const string CampaignsView = Prefix + "campaigns.view";
    public const string CampaignsManage = Prefix + "campaigns.manage";
    public const string ProjectsView = Prefix + "projects.view";
    public const string ProjectsManage = Prefix + "projects.manage";
    public const string EventsView = Prefix + "events.view";
    public const string EventsManage = Prefix + "events.manage";
    /// <summary>
    /// Donations have only a view key, and no manage constant is defined for them.
    /// </summary>
    public const string DonationsView = Prefix + "donations.view";
    public const string ExpensesView = Prefix + "expenses.view";
    /// <summary>
    /// Expenses split creation from approval instead of using one manage key, so a role can hold
    /// either action without the other.
    /// </summary>
    public const string ExpensesCreate = Prefix + "expenses.create";
    public const string ExpensesApprove = Prefix + "expenses.approve";
    public const string ReceiptsView = Prefix + "receipts.view";
    public const string ReceiptsManage = Prefix + "receipts.manage";
    public const string VolunteersView = Prefix + "volunteers.view";
    public const string VolunteersManage = Prefix + "volunteers.manage";
    public const string MessagesView = Prefix + "messages.view";
    public const string MessagesManage = Prefix + "messages.manage";
    public const string NotificationsView = Prefix + "notifications.view";
    public const string NotificationsManage = Prefix + "notifications.manage";
    public const string BlogView = Prefix + "blog.view";
    public const string BlogManage = Prefix + "blog.manage";
    public const string SettingsView = Prefix + "settings.view";
    public const string SettingsManage = Prefix + "settings.manage";
    /// <summary>
    /// Audit logs likewise have only a view key.
    /// </summary>
    public const string AuditLogsView = Prefix + "audit-logs.view";
    public const string UsersView = Prefix + "users.view";
    public const string UsersManage = Prefix + "users.manage";
    public const string RolesView = Prefix + "roles.view";
    public const string RolesManage = Prefix + "roles.manage";
    public const string SocialUpdatesView = Prefix + "social-updates.view";
    public const string SocialUpdatesManage = Prefix + "social-updates.manage";

    /// <summary>
    /// For example, For("roles.view") returns "Permission:roles.view", which equals RolesView; the
    /// key is not checked against the listed ones.
    /// </summary>
    public static string For(string permissionKey) => Prefix + permissionKey;
}
