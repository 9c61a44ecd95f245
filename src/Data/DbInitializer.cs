/*
 * Brings the database schema up to date at start, then seeds what the security model needs. Rows
 * are inserted only where their keys are absent, so running it again adds no duplicates.
 */
using DRAROLIO.ORG.Api.Models;
using DRAROLIO.ORG.Api.Security;
using Microsoft.EntityFrameworkCore;

namespace DRAROLIO.ORG.Api.Data;

public static class DbInitializer
{
    /// <summary>
    /// Applies the migrations, then adds what is missing: the permission catalogue, the built-in
    /// roles and, while no admin user exists, the first SuperAdmin from the "FirstAdmin" settings.
    /// </summary>
    public static async Task InitializeAsync(AppDbContext db, IConfiguration configuration)
    {
        await db.Database.MigrateAsync();

        var permissionKeys = await db.Permissions.Select(permission => permission.Key).ToListAsync();
        // Only catalogue codes not yet stored are added; stored codes that have left the catalogue
        // stay, and existing rows keep their old labels.
        db.Permissions.AddRange(PermissionCatalog.Permissions.Where(permission => !permissionKeys.Contains(permission.Key)));

        var roleNames = await db.Roles.Select(role => role.Name).ToListAsync();
        // Roles already stored are left as they are, so a code added to the catalogue later is not
        // granted to them here.
        foreach (var seed in PermissionCatalog.Roles.Where(seed => !roleNames.Contains(seed.Name)))
        {
            db.Roles.Add(new AppRole
            {
                Name = seed.Name,
                Description = seed.Description,
                IsSystem = true,
                Permissions = seed.Permissions
                    .Select(key => new RolePermission { RoleName = seed.Name, PermissionKey = key }).ToList()
            });
        }

        // Runs only while the admin table is empty, so changing the FirstAdmin settings later has
        // no effect on an existing database.
        if (!await db.AdminUsers.AnyAsync())
        {
            var firstAdmin = configuration.GetSection("FirstAdmin");
            db.AdminUsers.Add(new AdminUser
            {
                Username = firstAdmin["Username"]!,
                PasswordHash = BCrypt.Net.BCrypt.HashPassword(firstAdmin["Password"]),
                DisplayName = firstAdmin["DisplayName"]!,
                Role = nameof(AdminRole.SuperAdmin)
            });
        }

        // One save commits the permissions, roles and first admin together.
        await db.SaveChangesAsync();
    }
}
