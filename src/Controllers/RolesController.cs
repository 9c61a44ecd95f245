/*
 * Exposes HTTP endpoints for listing roles and the permission catalog, and for creating, editing
 * and deleting custom roles, each guarded by a permission policy. Writes go through the shared
 * database context. After each successful save, an audit entry records the action, the role name
 * and the comma-joined permission keys. Create and Update share GetInvalidPermissions, which
 * rejects keys missing from the Permissions table or reserved for super admins. Roles flagged
 * IsSystem cannot be edited or deleted.
 */
using System.ComponentModel.DataAnnotations;
using System.Text.RegularExpressions;
using DRAROLIO.ORG.Api.Data;
using DRAROLIO.ORG.Api.DTOs;
using DRAROLIO.ORG.Api.Models;
using DRAROLIO.ORG.Api.Security;
using DRAROLIO.ORG.Api.Services;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;

namespace DRAROLIO.ORG.Api.Controllers;

[ApiController]
[Route("api/[controller]")]
public class RolesController : ControllerBase
{
    private readonly AppDbContext _db;
    private readonly IAuditService _audit;

    /// <summary>
    /// Requires a leading letter followed by 1 to 63 letters, digits, dots, underscores or dashes,
    /// so 2 to 64 characters in all: "ab" and "ops.lead" match, while "a" and "1ab" do not.
    /// </summary>
    private static readonly Regex ValidRoleName =
        new(@"^[A-Za-z][A-Za-z0-9._-]{1,63}$", RegexOptions.Compiled);

    public RolesController(AppDbContext db, IAuditService audit)
    {
        _db = db;
        _audit = audit;
    }

    [HttpGet]
    [Authorize(Policy = "Permission:roles.view")]
    public async Task<ActionResult<IEnumerable<RoleViewDto>>> GetAll()
    {
        // The projection runs in the database, so the user count and the permission keys come from
        // the query without loading the related rows into memory.
        var roles = await _db.Roles
            .OrderBy(role => role.Name)
            .Select(role => new RoleViewDto(
                role.Name,
                role.Description,
                role.IsSystem,
                role.Users.Count,
                role.Permissions.Select(grant => grant.PermissionKey).ToArray()))
            .ToListAsync();
        return Ok(roles);
    }

    [HttpGet("permissions")]
    [Authorize(Policy = "Permission:roles.view")]
    public async Task<ActionResult<IEnumerable<PermissionViewDto>>> GetPermissions()
    {
        var permissions = await _db.Permissions
            .OrderBy(permission => permission.Category)
            .ThenBy(permission => permission.Label)
            .Select(permission => new PermissionViewDto(
                permission.Key,
                permission.Label,
                permission.Category))
            .ToListAsync();
        return Ok(permissions);
    }

    [HttpPost]
    [Authorize(Policy = "Permission:roles.manage")]
    public async Task<ActionResult<RoleViewDto>> Create(CreateRoleDto dto)
    {
        // The trimmed name is what gets validated, checked for duplicates and stored, so " ab "
        // becomes "ab".
        var name = dto.Name.Trim();
        if (!ValidRoleName.IsMatch(name))
        {
            return BadRequest(new { title = "Role names must start with a letter and contain 2–64 letters, numbers, dots, dashes, or underscores." });
        }

        if (await _db.Roles.AnyAsync(role => role.Name == name))
        {
            return Conflict(new { title = "A role with this name already exists." });
        }

        // Ordinal Distinct drops exact duplicates so each key yields one RolePermission row; an
        // empty list passes validation and creates a role with no grants.
        var permissionKeys = dto.Permissions.Distinct(StringComparer.Ordinal).ToArray();
        var invalidPermissions = await GetInvalidPermissions(permissionKeys);
        if (invalidPermissions.Count > 0)
        {
            return BadRequest(new
            {
                title = "One or more permissions cannot be assigned to custom roles.",
                invalidPermissions
            });
        }

        var role = new AppRole
        {
            Name = name,
            Description = dto.Description.Trim(),
            IsSystem = false
        };
        foreach (var key in permissionKeys)
        {
            role.Permissions.Add(new RolePermission { RoleName = name, PermissionKey = key });
        }

        _db.Roles.Add(role);
        await _db.SaveChangesAsync();
        await _audit.LogAsync("Create", "Role", name, string.Join(",", permissionKeys));

        // A new role has no users yet, so the count is reported as 0 without another query.
        return Ok(new RoleViewDto(role.Name, role.Description, role.IsSystem, 0, permissionKeys));
    }

    [HttpPut("{name}")]
    [Authorize(Policy = "Permission:roles.manage")]
    public async Task<IActionResult> Update(string name, UpdateRoleDto dto)
    {
        // The route name is matched as given, without the trimming Create applies; Permissions are
        // loaded so the existing grants can be removed below.
        var role = await _db.Roles
            .Include(item => item.Permissions)
            .FirstOrDefaultAsync(item => item.Name == name);
        if (role == null) return NotFound();
        if (role.IsSystem)
        {
            return Conflict(new { title = "Built-in roles cannot be edited." });
        }

        var permissionKeys = dto.Permissions.Distinct(StringComparer.Ordinal).ToArray();
        var invalidPermissions = await GetInvalidPermissions(permissionKeys);
        if (invalidPermissions.Count > 0)
        {
            return BadRequest(new
            {
                title = "One or more permissions cannot be assigned to custom roles.",
                invalidPermissions
            });
        }

        role.Description = dto.Description.Trim();
        // The grant set is replaced wholesale: every old row is removed and each requested key is
        // added again, all committed by the single SaveChangesAsync. The role name itself never
        // changes.
        _db.RolePermissions.RemoveRange(role.Permissions);
        foreach (var key in permissionKeys)
        {
            _db.RolePermissions.Add(new RolePermission { RoleName = role.Name, PermissionKey = key });
        }

        await _db.SaveChangesAsync();
        await _audit.LogAsync("Update", "Role", role.Name, string.Join(",", permissionKeys));
        return NoContent();
    }

    [HttpDelete("{name}")]
    [Authorize(Policy = "Permission:roles.manage")]
    public async Task<IActionResult> Delete(string name)
    {
        // Users is loaded so the assigned-user check below sees the role's members.
        var role = await _db.Roles
            .Include(item => item.Users)
            .FirstOrDefaultAsync(item => item.Name == name);
        if (role == null) return NotFound();
        if (role.IsSystem)
        {
            return Conflict(new { title = "Built-in roles cannot be deleted." });
        }
        if (role.Users.Count > 0)
        {
            return Conflict(new { title = "Reassign this role's users before deleting it." });
        }

        _db.Roles.Remove(role);
        await _db.SaveChangesAsync();
        // Logged only after the save succeeds, since a failing save throws before reaching this
        // line.
        await _audit.LogAsync("Delete", "Role", name, "");
        return NoContent();
    }

    /// <summary>
    /// Returns the requested keys that fail, in request order; an empty list means every key
    /// passes.
    /// </summary>
    private async Task<List<string>> GetInvalidPermissions(IEnumerable<string> permissionKeys)
    {
        var requested = permissionKeys.ToArray();
        var allowed = await _db.Permissions
            .Where(permission => requested.Contains(permission.Key))
            .Select(permission => permission.Key)
            .ToListAsync();

        // A key is rejected when the database returned no ordinal-equal key for it, or when it is
        // super-admin-only. Example: for ["donations.view", "x"], with only the first stored and
        // not reserved, the result is ["x"].
        return requested
            .Where(key => !allowed.Contains(key, StringComparer.Ordinal) ||
                          PermissionCatalog.SuperAdminOnlyPermissions.Contains(key))
            .ToList();
    }
}
