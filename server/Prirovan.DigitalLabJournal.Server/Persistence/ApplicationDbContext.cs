/*
 * Entity Framework Core context for the Identity tables, with Guid keys and custom claim, role and
 * token entities. It also holds departments, permissions, settings, reports, journals and their
 * versions, columns, rows, data types and violation intervals. ConfigureConventions fixes how
 * DateTimeOffset and Guid values are stored, and OnModelCreating adds relations, unique permission
 * names and delete rules on top of the Identity model. IApplicationDbContext exposes the context
 * as Current.
 */
using Microsoft.AspNetCore.Identity.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Storage.ValueConversion;
using Prirovan.DigitalLabJournal.Application.Common.Contracts.Infrastructure.Persistence;
using Prirovan.DigitalLabJournal.Application.Entities;
using Prirovan.DigitalLabJournal.Application.Entities.Identity;
using Prirovan.DigitalLabJournal.Application.Entities.Settings;
using Prirovan.DigitalLabJournal.Application.Entities.Settings.IdentitySettings;
using Prirovan.DigitalLabJournal.Application.Temporary.Entities;

namespace Prirovan.DigitalLabJournal.Server.Persistence;

public sealed class ApplicationDbContext(DbContextOptions<ApplicationDbContext> options)
    : IdentityDbContext<DrasalixUser, DrasalixRole, Guid, DrasalixUserClaim, DrasalixUserRole, DrasalixUserLogin, DrasalixRoleClaim, DrasalixUserToken>(options),
        IApplicationDbContext
{
    /// <summary>
    /// EF Core sets these DbSet properties when the context is built; null! only silences the
    /// nullable warning.
    /// </summary>
    public DbSet<DrasalixDepartment> Departments { get; set; } = null!;
    public DbSet<DrasalixUserAttachment> ApplicationUserAttachments { get; set; } = null!;
    public DbSet<DrasalixPermission> ApplicationPermissions { get; set; } = null!;
    public DbSet<UserSettings> UserSettings { get; set; } = null!;
    public DbSet<PasswordSettings> PasswordSettings { get; set; } = null!;
    public DbSet<LockoutSettings> LockoutSettings { get; set; } = null!;
    public DbSet<SignInSettings> SignInSettings { get; set; } = null!;
    public DbSet<TokenSettings> TokenSettings { get; set; } = null!;
    public DbSet<FileStorageSettings> FileStorageSettings { get; set; } = null!;
    public DbSet<Report> Reports { get; set; } = null!;
    public DbSet<Journal> Journals { get; set; } = null!;
    public DbSet<JournalVersion> JournalVersions { get; set; } = null!;
    public DbSet<JournalColumn> JournalColumns { get; set; } = null!;
    public DbSet<JournalRow> JournalRows { get; set; } = null!;
    public DbSet<DataType> DataTypes { get; set; } = null!;
    public DbSet<ViolationInterval> Violations { get; set; } = null!;
    public DbContext Current => this;

    protected override void ConfigureConventions(ModelConfigurationBuilder configurationBuilder)
    {
        // SQLite cannot compare DateTimeOffset values: they are kept as UTC ticks.
        configurationBuilder.Properties<DateTimeOffset>().HaveConversion<UtcTicksConverter>();
        // Guids are kept as lower-case text, as Guid.ToString() writes them, so queries comparing r.Id.ToString() with an id find it.
        configurationBuilder.Properties<Guid>().HaveConversion<string>();
    }

    protected override void OnModelCreating(ModelBuilder builder)
    {
        // This must run first, because it configures the Identity tables that the user and role
        // mappings below extend.
        base.OnModelCreating(builder);

        builder.Entity<DrasalixUser>(user =>
        {
            // Maps the user's Claims and UserRoles collections onto the existing UserId foreign
            // keys, so EF does not add a second relation.
            user.HasMany(u => u.Claims).WithOne().HasForeignKey(c => c.UserId).IsRequired();
            user.HasMany(u => u.UserRoles).WithOne().HasForeignKey(r => r.UserId).IsRequired();
        });
        builder.Entity<DrasalixRole>().HasMany(r => r.RoleClaims).WithOne().HasForeignKey(c => c.RoleId).IsRequired();
        // Permission names are unique, so inserting a duplicate name fails; the seeder removes
        // duplicates first.
        builder.Entity<DrasalixPermission>().HasIndex(p => p.Name).IsUnique();

        builder.Entity<JournalVersion>(version =>
        {
            version.HasOne<Journal>().WithMany().HasForeignKey(v => v.JournalId);
            // The journal version key on columns is a shadow property named JournalVersionId, not
            // a property of JournalColumn.
            version.HasMany(v => v.Columns).WithOne().HasForeignKey("JournalVersionId").IsRequired();
        });
        builder.Entity<JournalColumn>(column =>
        {
            // Restrict: a data type cannot be deleted while any column uses it.
            column.HasOne(c => c.DataType).WithMany().HasForeignKey(c => c.DataTypeId).OnDelete(DeleteBehavior.Restrict);
            // An ExpectedValueRange belongs either to a column or to a data type, through the
            // shadow keys JournalColumnId or DataTypeId. It is deleted together with its owner.
            column.HasOne(c => c.ExpectedValueRange).WithOne().HasForeignKey<ExpectedValueRange>("JournalColumnId").OnDelete(DeleteBehavior.Cascade);
        });
        builder.Entity<DataType>().HasOne(d => d.ExpectedValueRange).WithOne().HasForeignKey<ExpectedValueRange>("DataTypeId").OnDelete(DeleteBehavior.Cascade);
        builder.Entity<JournalRow>(row =>
        {
            // Restrict: a version that has rows cannot be deleted.
            row.HasOne<JournalVersion>().WithMany().HasForeignKey(r => r.VersionId).OnDelete(DeleteBehavior.Restrict);
            row.HasMany(r => r.JournalRowValues).WithOne().HasForeignKey(v => v.RowId);
        });
        builder.Entity<JournalRowValue>(value =>
        {
            // Restrict: a column that has stored row values cannot be deleted.
            value.HasOne<JournalColumn>().WithMany().HasForeignKey(v => v.ColumnId).OnDelete(DeleteBehavior.Restrict);
            value.HasMany(v => v.Histories).WithOne().HasForeignKey("JournalRowValueId").IsRequired();
        });
        builder.Entity<ViolationInterval>().HasOne<JournalVersion>().WithMany().HasForeignKey(v => v.VersionId);
        builder.Entity<Group>(group =>
        {
            group.HasOne(g => g.Department).WithMany().HasForeignKey(g => g.DepartmentId);
            group.HasMany(g => g.GroupJournals).WithOne().HasForeignKey("GroupId").IsRequired();
        });
        builder.Entity<GroupJournal>().HasOne<Journal>().WithMany().HasForeignKey(g => g.JournalId);

        // Children get their ids from the repositories; added to a tracked parent on an edit, they are inserted, not updated.
        foreach (var child in new[] { typeof(JournalColumn), typeof(ExpectedValueRange), typeof(JournalRowValueHistory), typeof(GroupJournal) })
        {
            // nameof(JournalColumn.Id) is just "Id", so the same property name is used for each
            // listed type.
            builder.Entity(child).Property(nameof(JournalColumn.Id)).ValueGeneratedNever();
        }
    }

    /// <summary>
    /// Stores the UTC tick count; reading it back gives the same instant in the server's local
    /// offset. Example: 10:00 at +02:00 is stored as the ticks of 08:00 UTC and read on a +01:00
    /// server as 09:00 at +01:00.
    /// </summary>
    private sealed class UtcTicksConverter() : ValueConverter<DateTimeOffset, long>(
        value => value.UtcTicks,
        ticks => new DateTimeOffset(ticks, TimeSpan.Zero).ToLocalTime());
}
