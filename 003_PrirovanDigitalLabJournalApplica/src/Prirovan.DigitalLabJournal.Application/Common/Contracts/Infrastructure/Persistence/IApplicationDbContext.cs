/*
 * Describes the application database as a set of Entity Framework tables. Application code uses
 * these sets to query and change departments, users, roles, claims, logins, tokens, permissions,
 * settings and reports without depending on a concrete context. Changes made through the sets are
 * written only when SaveChangesAsync is awaited. The contract extends IDisposable, so whoever
 * holds an instance controls its lifetime.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Prirovan.DigitalLabJournal.Application.Entities;
using Prirovan.DigitalLabJournal.Application.Entities.Identity;
using Prirovan.DigitalLabJournal.Application.Entities.Settings;
using Prirovan.DigitalLabJournal.Application.Entities.Settings.IdentitySettings;
using Prirovan.DigitalLabJournal.Application.Temporary.Entities;

namespace Prirovan.DigitalLabJournal.Application.Common.Contracts.Infrastructure.Persistence
{
    public interface IApplicationDbContext : IDisposable
    {
        DbSet<DrasalixDepartment> Departments { get; set; }

        DbSet<DrasalixUser> Users { get; set; }

        DbSet<DrasalixRole> Roles { get; set; }

        /// <summary>
        /// Join rows linking users to roles. The UserClaims, UserLogins, RoleClaims and UserTokens
        /// sets that follow cover the remaining identity tables.
        /// </summary>
        DbSet<DrasalixUserRole> UserRoles { get; set; }

        DbSet<DrasalixUserClaim> UserClaims { get; set; }

        DbSet<DrasalixUserLogin> UserLogins { get; set; }

        DbSet<DrasalixRoleClaim> RoleClaims { get; set; }

        DbSet<DrasalixUserToken> UserTokens { get; set; }

        DbSet<DrasalixUserAttachment> ApplicationUserAttachments { get; set; }

        DbSet<DrasalixPermission> ApplicationPermissions { get; set; }

        /// <summary>
        /// The settings sets below parallel by name the option groups that IAppOptionsService
        /// returns: user, password, lockout, sign-in, token and file storage.
        /// </summary>
        DbSet<UserSettings> UserSettings { get; set; }

        DbSet<PasswordSettings> PasswordSettings { get; set; }

        DbSet<LockoutSettings> LockoutSettings { get; set; }

        DbSet<SignInSettings> SignInSettings { get; set; }

        DbSet<TokenSettings> TokenSettings { get; set; }

        DbSet<FileStorageSettings> FileStorageSettings { get; set; }

        DbSet<Report> Reports { get; set; }

        /// <summary>
        /// Obsolete here carries no error flag, so each use of these sets produces a build warning
        /// showing the note but does not stop the build.
        /// </summary>
        [Obsolete("Please do not use this entity and use DBObject instead. It is only temporary there for database-generation and will disappear during the project time")]
        DbSet<Journal> Journals { get; set; }

        [Obsolete("Please do not use this entity and use DBObject instead. It is only temporary there for database-generation and will disappear during the project time")]
        DbSet<JournalVersion> JournalVersions { get; set; }

        [Obsolete("Please do not use this entity and use DBObject instead. It is only temporary there for database-generation and will disappear during the project time")]
        DbSet<JournalColumn> JournalColumns { get; set; }

        [Obsolete("Please do not use this entity and use DBObject instead. It is only temporary there for database-generation and will disappear during the project time")]
        DbSet<JournalRow> JournalRows { get; set; }

        [Obsolete("Please do not use this entity and use DBObject instead. It is only temporary there for database-generation and will disappear during the project time")]
        DbSet<DataType> DataTypes { get; set; }

        [Obsolete("Please do not use this entity and use DBObject instead. It is only temporary there for database-generation and will disappear during the project time")]
        DbSet<ViolationInterval> Violations { get; set; }

        /// <summary>
        /// Reaches the underlying Entity Framework context for operations that the typed sets and
        /// SaveChangesAsync do not expose.
        /// </summary>
        DbContext Current { get; }

        /// <summary>
        /// Database-level work such as migrations, transactions and raw SQL goes through this
        /// facade rather than through the sets.
        /// </summary>
        DatabaseFacade Database { get; }

        Task<int> SaveChangesAsync(CancellationToken cancellationToken = default(CancellationToken));
    }
}
