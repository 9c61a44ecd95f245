/*
 * Grants a permission requirement when the signed-in user's numeric identifier matches an active
 * admin user whose role definition holds a grant with the requirement's permission key, querying
 * the database on every check.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.EntityFrameworkCore;
using DRAROLIO.ORG.Api.Data;
using System.Security.Claims;

namespace DRAROLIO.ORG.Api.Security;

public sealed class PermissionAuthorizationHandler(AppDbContext db)
    : AuthorizationHandler<PermissionRequirement>
{
    protected override async Task HandleRequirementAsync(
        AuthorizationHandlerContext context,
        PermissionRequirement requirement)
    {
        var userIdValue = context.User.FindFirstValue(ClaimTypes.NameIdentifier);
        // A missing or non-numeric identifier claim returns without calling Succeed, which leaves
        // the requirement unmet rather than explicitly failed.
        if (!int.TryParse(userIdValue, out var userId))
        {
            return;
        }

        var hasPermission = await db.AdminUsers
            .Where(user => user.Id == userId && user.IsActive)
            .AnyAsync(user => user.RoleDefinition.Permissions
                .Any(grant => grant.PermissionKey == requirement.PermissionKey));

        if (hasPermission)
        {
            context.Succeed(requirement);
        }
    }
}
