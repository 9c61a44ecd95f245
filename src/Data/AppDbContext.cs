/*
 * Entity Framework Core context over a MariaDB database. It exposes one set per entity and stores
 * every decimal with two places after the point. It also sets the keys and delete rules that the
 * conventions would not choose. Roles and permissions are keyed by their names, and a role's
 * grants hang off it through RoleName.
 */
using DRAROLIO.ORG.Api.Models;
using Microsoft.EntityFrameworkCore;

namespace DRAROLIO.ORG.Api.Data;

/// <summary>
/// The options come from the AddDbContext registration in Program.cs.
/// </summary>
public class AppDbContext(DbContextOptions<AppDbContext> options) : DbContext(options)
{
    /// <summary>
    /// Pinned so that neither the app nor the migration tools connect to learn the version.
    /// </summary>
    public static readonly ServerVersion ServerVersion = new MariaDbServerVersion(new Version(10, 11));

    /// <summary>
    /// Each set is a Set&lt;T&gt;() call made on access rather than a stored field, so the context
    /// needs no property initialisation.
    /// </summary>
    public DbSet<Beneficiary> Beneficiaries => Set<Beneficiary>();
    public DbSet<BeneficiaryNote> BeneficiaryNotes => Set<BeneficiaryNote>();
    public DbSet<BeneficiaryAdmission> BeneficiaryAdmissions => Set<BeneficiaryAdmission>();
    public DbSet<BeneficiaryDischarge> BeneficiaryDischarges => Set<BeneficiaryDischarge>();
    public DbSet<Notification> Notifications => Set<Notification>();
    public DbSet<Donation> Donations => Set<Donation>();
    public DbSet<Donor> Donors => Set<Donor>();
    public DbSet<Event> Events => Set<Event>();
    public DbSet<Expense> Expenses => Set<Expense>();
    public DbSet<Project> Projects => Set<Project>();
    public DbSet<Receipt> Receipts => Set<Receipt>();
    public DbSet<NgoSetting> NgoSettings => Set<NgoSetting>();
    public DbSet<AppRole> Roles => Set<AppRole>();
    public DbSet<RolePermission> RolePermissions => Set<RolePermission>();
    public DbSet<Permission> Permissions => Set<Permission>();
    public DbSet<AdminUser> AdminUsers => Set<AdminUser>();
    public DbSet<Volunteer> Volunteers => Set<Volunteer>();
    public DbSet<SocialPost> SocialPosts => Set<SocialPost>();
    public DbSet<ExceptionLog> ExceptionLogs => Set<ExceptionLog>();
    public DbSet<AuditLog> AuditLogs => Set<AuditLog>();

    /// <summary>
    /// Amounts are rupees with paise.
    /// </summary>
    protected override void ConfigureConventions(ModelConfigurationBuilder configurationBuilder) =>
        configurationBuilder.Properties<decimal>().HavePrecision(18, 2);

    protected override void OnModelCreating(ModelBuilder modelBuilder)
    {
        // Text names serve as keys, so AdminUser.Role and RolePermission hold these names directly
        // as foreign keys.
        modelBuilder.Entity<AppRole>().HasKey(role => role.Name);
        modelBuilder.Entity<Permission>().HasKey(permission => permission.Key);
        // A composite key, so a role can hold a given permission only once.
        modelBuilder.Entity<RolePermission>().HasKey(grant => new { grant.RoleName, grant.PermissionKey });
        // WithOne() takes no argument, so the grant side is configured without a navigation back
        // to its role; RoleName alone links it.
        modelBuilder.Entity<AppRole>().HasMany(role => role.Permissions).WithOne()
            .HasForeignKey(grant => grant.RoleName);
        // A role that still has users is refused by RolesController rather than deleting them.
        modelBuilder.Entity<AdminUser>().HasOne(user => user.RoleDefinition).WithMany(role => role.Users)
            .HasForeignKey(user => user.Role).OnDelete(DeleteBehavior.Restrict);
        // Expenses are financial records: deleting their project leaves them without one.
        modelBuilder.Entity<Expense>().HasOne(expense => expense.Project).WithMany()
            .HasForeignKey(expense => expense.ProjectId).OnDelete(DeleteBehavior.SetNull);
    }
}
