/*
 * Reads the permission records and arranges them as a tree by their dotted names, either one level
 * at a time below a given permission or as the whole nested tree. It also lists the permissions a
 * user holds. A user's permission names are the union of the permission claims of the user's roles
 * and of the user; TokenGeneratorService reuses that query for the access token.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Localization;
using Prirovan.DigitalLabJournal.Application.Common.Contracts.Application;
using Prirovan.DigitalLabJournal.Application.Common.Managers;
using Prirovan.DigitalLabJournal.Application.Common.Models;
using Prirovan.DigitalLabJournal.Application.Entities.Identity;
using Prirovan.DigitalLabJournal.Application.Features.Identity.Permissions.Queries.GetPermissions;
using Prirovan.DigitalLabJournal.Server.Persistence;

namespace Prirovan.DigitalLabJournal.Server.Identity;

/// <summary>Permissions form a tree by their dotted names: "Permissions.Journals" holds "Permissions.Journals.View".</summary>
internal sealed class PermissionService(ApplicationDbContext db, IStringLocalizer<PermissionService> localizer) : IPermissionService
{
    public async Task<Result<GetPermissionsResponse>> GetPermissionsOnDemand(GetPermissionsQuery request)
    {
        // All permissions are loaded once and filtered in memory, so the parent lookup and the
        // child filter need no further query.
        var permissions = await db.ApplicationPermissions.OrderBy(p => p.Name).ToListAsync();
        var parentName = "Permissions";

        // With no id, the root "Permissions" is the parent, so the top level is returned.
        if (request.Id is not null)
        {
            var parent = permissions.FirstOrDefault(p => p.Id == request.Id);
            if (parent is null)
            {
                return Result<GetPermissionsResponse>.Response.NotFound(localizer["Permission with ID '{0}' was not found.", request.Id], false);
            }

            parentName = parent.Name;
        }

        // Only direct children are returned, without their own children.
        return Result<GetPermissionsResponse>.Response.Ok(new GetPermissionsResponse { Permissions = permissions.Where(p => IsChild(p, parentName)).Select(Map).ToList() });
    }

    public async Task<Result<GetPermissionsResponse>> GetAllPermissions() =>
        Result<GetPermissionsResponse>.Response.Ok(new GetPermissionsResponse
        {
            Permissions = Tree("Permissions", await db.ApplicationPermissions.OrderBy(p => p.Name).ToListAsync())
        });

    /// <summary>
    /// Each level scans the whole sorted list again and recurses into every child, so the result is
    /// fully nested and keeps name order at every level.
    /// </summary>
    private static List<PermissionItem> Tree(string parentName, List<DrasalixPermission> permissions) =>
        permissions.Where(p => IsChild(p, parentName)).Select(p => new PermissionItem { Id = p.Id, Name = p.Name, Permissions = Tree(p.Name, permissions) }).ToList();

    /// <summary>
    /// Example: for parent "Permissions.Journals", "Permissions.Journals.View" is a child (the rest
    /// is "View"). "Permissions.Journals.View.Own" is not, because the rest holds a dot.
    /// "Permissions.JournalsAdmin" is not either, since the prefix includes the dot.
    /// </summary>
    private static bool IsChild(DrasalixPermission permission, string parentName) =>
        permission.Name.StartsWith(parentName + ".") && !permission.Name[(parentName.Length + 1)..].Contains('.');

    public async Task<List<PermissionItem>> GetUserPermissionsExceptExcluded(DrasalixUser user)
    {
        // This stays a query, so the Contains below becomes a subquery and the whole lookup runs
        // in one database round trip.
        var names = UserPermissionNames(db, user.Id);
        return (await db.ApplicationPermissions.Where(p => names.Contains(p.Name)).OrderBy(p => p.Name).ToListAsync()).Select(Map).ToList();
    }

    /// <summary>The permission names of the user's roles and of the user.</summary>
    public static IQueryable<string> UserPermissionNames(ApplicationDbContext db, Guid userId)
    {
        var roleIds = db.UserRoles.Where(ur => ur.UserId == userId).Select(ur => ur.RoleId);
        // Union removes names that are found both on a role and on the user.
        return db.RoleClaims.Where(c => roleIds.Contains(c.RoleId) && c.ClaimType == ApplicationUserManager.PermissionsClaimType).Select(c => c.ClaimValue!)
            .Union(db.UserClaims.Where(c => c.UserId == userId && c.ClaimType == ApplicationUserManager.PermissionsClaimType).Select(c => c.ClaimValue!));
    }

    private static PermissionItem Map(DrasalixPermission permission) => new() { Id = permission.Id, Name = permission.Name };
}
