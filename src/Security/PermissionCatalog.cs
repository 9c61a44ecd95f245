/*
 * Builds the permission catalogue by reading the string constants of AppPermissions through
 * reflection. Each built-in role's grants come from filtering that catalogue with a predicate.
 * Codes have the form "area.action", and the part before the last dot is the category that the
 * role filters match. Both lists are computed once, when the type is initialised. Roles must stay
 * below Permissions and SuperAdminOnlyPermissions, because static fields initialise in text order
 * and Role reads both of them.
 */
using System.Reflection;
using DRAROLIO.ORG.Api.Models;

namespace DRAROLIO.ORG.Api.Security;

/// <summary>
/// Every AppPermissions code with its label and category, and the built-in roles. Both are seeded
/// at start where missing.
/// </summary>
public static class PermissionCatalog
{
    /// <summary>
    /// Codes that only SuperAdmin may hold; custom roles cannot be granted them.
    /// </summary>
    public static readonly IReadOnlySet<string> SuperAdminOnlyPermissions =
        new HashSet<string> { AppPermissions.UsersManage, AppPermissions.RolesManage };

    /// <summary>
    /// One entry per constant of AppPermissions: "social-updates.manage" gets the category
    /// "Social updates" and the label "Manage social updates".
    /// </summary>
    public static readonly IReadOnlyList<Permission> Permissions = typeof(AppPermissions)
        .GetFields(BindingFlags.Public | BindingFlags.Static)
        .Select(field => (string)field.GetRawConstantValue()!)
        .Select(code =>
        {
            // Every code needs a dot with a non-empty part on each side, or these slices and the
            // [0] indexing throw during type initialisation.
            var area = CategoryOf(code).Replace('-', ' ');
            var action = code[(code.LastIndexOf('.') + 1)..];
            return new Permission
            {
                Key = code,
                Category = char.ToUpperInvariant(area[0]) + area[1..],
                Label = char.ToUpperInvariant(action[0]) + action[1..] + " " + area
            };
        })
        .ToArray();

    /// <summary>
    /// Each predicate runs over the catalogue at start, so a new AppPermissions constant in a
    /// listed category, or one ending in ".view", reaches these seeds without edits here.
    /// </summary>
    public static readonly IReadOnlyList<RoleSeed> Roles =
    [
        Role(AdminRole.SuperAdmin, "Full access, including users and roles.", _ => true),
        Role(AdminRole.NgoAdmin, "Runs the organisation; cannot manage users or roles.",
            code => !SuperAdminOnlyPermissions.Contains(code)),
        Role(AdminRole.FinanceAdmin, "Donors, donations, expenses, receipts and reports.",
            In("dashboard", "donors", "donations", "expenses", "receipts", "reports")),
        Role(AdminRole.ProgramManager, "Beneficiaries, projects, events, campaigns and inventory; requests expenses.",
            code => In("dashboard", "beneficiaries", "projects", "events", "campaigns", "inventory")(code) ||
                    code is AppPermissions.ExpensesView or AppPermissions.ExpensesCreate),
        Role(AdminRole.VolunteerCoordinator, "Volunteers, events and messages.",
            In("dashboard", "volunteers", "events", "messages")),
        Role(AdminRole.ContentManager, "Blog, social updates and campaigns.",
            In("dashboard", "blog", "social-updates", "campaigns")),
        Role(AdminRole.Auditor, "Reads everything, including the audit log, and exports reports.",
            code => code.EndsWith(".view") || code == AppPermissions.ReportsExport),
        Role(AdminRole.ReadOnly, "Reads everything but the audit log, users and roles.",
            code => code.EndsWith(".view") && !In("audit-logs", "users", "roles")(code)),
    ];

    /// <summary>
    /// Everything before the last dot, so "a.b.view" has the category "a.b".
    /// </summary>
    private static string CategoryOf(string code) => code[..code.LastIndexOf('.')];

    /// <summary>
    /// Matches whole categories only: In("events") accepts "events.view" but not "events-x.view".
    /// </summary>
    private static Func<string, bool> In(params string[] categories) =>
        code => categories.Contains(CategoryOf(code));

    /// <summary>
    /// Role names are the enum names, and turning the keys into a set drops duplicates.
    /// </summary>
    private static RoleSeed Role(AdminRole role, string description, Func<string, bool> grants) =>
        new(role.ToString(), description,
            Permissions.Select(permission => permission.Key).Where(grants).ToHashSet());
}
