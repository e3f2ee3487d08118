/*
 * Creates the database schema if needed. When the user table is empty, it seeds permissions, one
 * department, the system data types, an Administrator role holding every permission, and a
 * super-admin user from configuration. All seeding runs in one transaction that is committed only
 * at the end, so a failed step leaves nothing behind. Check turns any failed Identity result into
 * an exception.
 */
using System.Security.Claims;
using Microsoft.AspNetCore.Identity;
using Prirovan.DigitalLabJournal.Application.Common.Contracts.Infrastructure.DateAndTime;
using Prirovan.DigitalLabJournal.Application.Common.Contracts.Infrastructure.Persistence;
using Prirovan.DigitalLabJournal.Application.Common.Managers;
using Prirovan.DigitalLabJournal.Application.Database.Abstractions.Enums;
using Prirovan.DigitalLabJournal.Application.Entities.Identity;
using Prirovan.DigitalLabJournal.Application.Temporary.Entities;
using Prirovan.DigitalLabJournal.CrossCutting.Enums;
using Prirovan.DigitalLabJournal.CrossCutting.Helpers;

namespace Prirovan.DigitalLabJournal.Server.Persistence;

/// <summary>Creates the database and, only when it holds no user yet, the start-up data.</summary>
internal sealed class DatabaseSeeder(
    ApplicationDbContext db,
    ApplicationUserManager userManager,
    ApplicationRoleManager roleManager,
    PermissionHelper permissionHelper,
    IDateTimeOffsetProvider dateTimeOffsetProvider,
    IConfiguration configuration) : IDatabaseSeeder
{
    public const string AdministratorRoleName = "Administrator";

    public async Task Initialize()
    {
        // EnsureCreated builds the schema from the model when the database does not exist; it does
        // not apply migrations.
        await db.Database.EnsureCreatedAsync();
        // Any existing user, even a single one, skips seeding entirely, so calling this on every
        // start seeds only once.
        if (db.Users.Any())
        {
            return;
        }

        await using var transaction = await db.Database.BeginTransactionAsync();
        // The two permission lists may share names; Distinct keeps the unique index on Name from
        // rejecting the insert.
        var permissions = permissionHelper.GetPermissions().Concat(permissionHelper.GetHostTenantPermissions()).Distinct().ToList();
        db.ApplicationPermissions.AddRange(permissions.Select(name => new DrasalixPermission { Id = Guid.NewGuid(), Name = name }));

        var department = new DrasalixDepartment { Id = Guid.NewGuid(), Name = "Laboratory" };
        db.Departments.Add(department);

        db.DataTypes.AddRange(
            SystemDataType("Text", PrimitiveDataType.String, TextAlign.Left),
            SystemDataType("Integer", PrimitiveDataType.Integer, TextAlign.Right),
            SystemDataType("Decimal", PrimitiveDataType.Decimal, TextAlign.Right),
            SystemDataType("Yes/No", PrimitiveDataType.Boolean, TextAlign.Center),
            SystemDataType("Date", PrimitiveDataType.DateOnlyOffset, TextAlign.Left),
            SystemDataType("Date and time", PrimitiveDataType.DateTimeOffset, TextAlign.Left));
        // These rows are saved before the role and user are created, so the department row exists
        // when the administrator references it.
        await db.SaveChangesAsync();

        var role = new DrasalixRole { Name = AdministratorRoleName, IsStatic = true, CreatedOn = dateTimeOffsetProvider.GetNow(), CreatedBy = "System" };
        Check(await roleManager.CreateAsync(role));
        foreach (var permission in permissions)
        {
            // One claim per permission gives the Administrator role every seeded permission.
            Check(await roleManager.AddClaimAsync(role, new Claim(ApplicationUserManager.PermissionsClaimType, permission)));
        }

        // The configured email becomes both the user name and the email, so Login finds the user
        // either way. EmailConfirmed is set so the confirmed-account rule does not block the first
        // login.
        var email = configuration["Seed:AdminEmail"]!;
        var administrator = new DrasalixUser
        {
            UserName = email, Email = email, EmailConfirmed = true, Name = "Administrator", IsSuperAdmin = true, IsStatic = true, DepartmentId = department.Id
        };
        // The seed password must satisfy the Identity password rules; otherwise Check throws and
        // the uncommitted transaction is rolled back on dispose.
        Check(await userManager.CreateAsync(administrator, configuration["Seed:AdminPassword"]!));
        Check(await userManager.AddToRoleAsync(administrator, AdministratorRoleName));
        await transaction.CommitAsync();
    }

    private static DataType SystemDataType(string name, PrimitiveDataType primitiveDataType, TextAlign textAlign) =>
        new() { Id = Guid.NewGuid(), Name = name, PrimitiveDataType = primitiveDataType, TextAlign = textAlign, IsSystemType = true };

    /// <summary>
    /// Joins all Identity error descriptions with spaces into one exception message.
    /// </summary>
    private static void Check(IdentityResult result)
    {
        if (!result.Succeeded)
        {
            throw new InvalidOperationException(string.Join(" ", result.Errors.Select(e => e.Description)));
        }
    }
}
