/*
 * Lets admins list, create, update and delete admin user accounts, with each endpoint behind a
 * users permission policy. Writes save first and then record an audit entry. Create and Update
 * accept a role only if its trimmed name matches a row in Roles. Update and Delete identify the
 * caller by comparing the NameIdentifier claim with the route id, so callers cannot change their
 * own role or status or delete themselves. Neither may remove the last active SuperAdmin.
 */
using Microsoft.AspNetCore.Mvc;
using DRAROLIO.ORG.Api.Data;
using DRAROLIO.ORG.Api.Models;
using DRAROLIO.ORG.Api.Security;
using DRAROLIO.ORG.Api.Services;
using Microsoft.AspNetCore.Authorization;
using Microsoft.EntityFrameworkCore;
using System.Security.Claims;
using BCrypt.Net;
using DRAROLIO.ORG.Api.DTOs;

namespace DRAROLIO.ORG.Api.Controllers
{
    [ApiController]
    [Route("api/[controller]")]
    public class UsersController : ControllerBase
    {
        private readonly AppDbContext _db;
        private readonly IAuditService _audit;

        public UsersController(AppDbContext db, IAuditService audit)
        {
            _db = db;
            _audit = audit;
        }

        [HttpGet]
        [Authorize(Policy = "Permission:" + AppPermissions.UsersView)]
        public async Task<ActionResult<IEnumerable<AdminUserViewDto>>> GetAll()
        {
            // The projection selects view fields only, so PasswordHash never leaves the database
            // query.
            var users = await _db.AdminUsers
                .Select(u => new AdminUserViewDto(u.Id, u.Username, u.DisplayName, u.Role, u.IsActive, u.CreatedAt))
                .ToListAsync();
                
            return Ok(users);
        }

        [HttpPost]
        [Authorize(Policy = "Permission:" + AppPermissions.UsersManage)]
        public async Task<ActionResult<AdminUserViewDto>> Create(CreateAdminUserDto dto)
        {
            // The trimmed username is what gets checked for duplicates and stored, so " bob "
            // clashes with an existing "bob".
            var username = dto.Username.Trim();
            if (string.IsNullOrWhiteSpace(username) || string.IsNullOrWhiteSpace(dto.Password) || string.IsNullOrWhiteSpace(dto.DisplayName))
            {
                return BadRequest(new { message = "Username, password, and display name are required." });
            }

            // Check if username exists
            var userExists = await _db.AdminUsers.AnyAsync(u => u.Username == username);
            if (userExists)
            {
                return BadRequest(new { message = "Username already exists." });
            }

            // The role is trimmed before the lookup, and the trimmed name is what gets stored on
            // the user.
            var roleName = dto.Role.Trim();
            var roleExists = await _db.Roles.AnyAsync(role => role.Name == roleName);
            if (!roleExists)
                return BadRequest(new { message = "Select an existing role." });

            // BCrypt produces a salted hash with the salt embedded in it, and only that hash is
            // saved.
            var passwordHash = BCrypt.Net.BCrypt.HashPassword(dto.Password);
            var user = new AdminUser
            {
                Username = username,
                PasswordHash = passwordHash,
                DisplayName = dto.DisplayName.Trim(),
                Role = roleName
            };
            _db.AdminUsers.Add(user);
            await _db.SaveChangesAsync();
            await _audit.LogAsync("Create", nameof(AdminUser), user.Id.ToString(), user.Username + " (" + user.Role + ")");
            
            // Returns 200 with the view DTO, not 201, and IsActive and CreatedAt come from the
            // entity's own values after the save.
            return Ok(new AdminUserViewDto(user.Id, user.Username, user.DisplayName, user.Role, user.IsActive, user.CreatedAt));
        }

        [HttpPut("{id:int}")]
        [Authorize(Policy = "Permission:" + AppPermissions.UsersManage)]
        public async Task<IActionResult> Update(int id, UpdateAdminUserDto dto)
        {
            var user = await _db.AdminUsers.FindAsync(id);
            if (user == null) return NotFound();

            var roleName = dto.Role.Trim();
            var roleExists = await _db.Roles.AnyAsync(role => role.Name == roleName);
            if (!roleExists)
                return BadRequest(new { message = "Select an existing role." });

            // Callers editing their own account may still change the display name, but a different
            // role or IsActive value gets a 409.
            if (User.FindFirstValue(ClaimTypes.NameIdentifier) == id.ToString() &&
                (roleName != user.Role || dto.IsActive != user.IsActive))
            {
                return Conflict(new { message = "You cannot change your own role or account status." });
            }

            // The count includes the user being edited, so a result of 1 or less means this user
            // is the only active SuperAdmin. With two active SuperAdmins the count is 2 and
            // demoting one is allowed. The guard applies only when the change would demote or
            // deactivate a currently active SuperAdmin.
            if (user.Role == "SuperAdmin" && (roleName != "SuperAdmin" || !dto.IsActive) &&
                user.IsActive &&
                await _db.AdminUsers.CountAsync(candidate => candidate.Role == "SuperAdmin" && candidate.IsActive) <= 1)
            {
                return Conflict(new { message = "The last active SuperAdmin cannot be demoted or deactivated." });
            }

            user.DisplayName = dto.DisplayName.Trim();
            user.Role = roleName;
            user.IsActive = dto.IsActive;
            
            await _db.SaveChangesAsync();
            // The details record the role exactly as sent in the request, before trimming.
            await _audit.LogAsync("Update", nameof(AdminUser), id.ToString(), $"role={dto.Role}, active={dto.IsActive}");
            return Ok(new AdminUserViewDto(user.Id, user.Username, user.DisplayName, user.Role, user.IsActive, user.CreatedAt));
        }

        [HttpDelete("{id:int}")]
        [Authorize(Policy = "Permission:" + AppPermissions.UsersManage)]
        public async Task<IActionResult> Delete(int id)
        {
            var user = await _db.AdminUsers.FindAsync(id);
            if (user == null) return NotFound();

            if (User.FindFirstValue(ClaimTypes.NameIdentifier) == id.ToString())
                return Conflict(new { message = "You cannot delete your own account." });

            // This uses the same last-SuperAdmin count as Update, so an inactive SuperAdmin can
            // always be deleted.
            if (user.Role == "SuperAdmin" && user.IsActive &&
                await _db.AdminUsers.CountAsync(candidate => candidate.Role == "SuperAdmin" && candidate.IsActive) <= 1)
                return Conflict(new { message = "The last active SuperAdmin cannot be deleted." });

            _db.AdminUsers.Remove(user);
            await _db.SaveChangesAsync();
            // The audit entry is written after the row is removed and carries no details.
            await _audit.LogAsync("Delete", nameof(AdminUser), id.ToString());
            return NoContent();
        }
    }
}
