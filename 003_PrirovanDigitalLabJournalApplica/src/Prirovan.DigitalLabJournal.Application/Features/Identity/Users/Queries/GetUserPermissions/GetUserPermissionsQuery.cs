/*
 * Answers a MediatR query with a permission tree plus the permissions granted directly to one
 * user. The handler checks the ID and confirms that the user exists. It then matches the user's
 * permission claims by name against the stored permissions to build the selected list. The tree
 * comes from the permission service, either its on-demand variant or the full set depending on
 * LoadingOnDemand.
 */
using MediatR;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Localization;
using Prirovan.DigitalLabJournal.Application.Common.Contracts.Application;
using Prirovan.DigitalLabJournal.Application.Common.Contracts.Infrastructure.Persistence;
using Prirovan.DigitalLabJournal.Application.Common.Managers;
using Prirovan.DigitalLabJournal.Application.Common.Models;
using Prirovan.DigitalLabJournal.Application.Features.Identity.Permissions.Queries.GetPermissions;

namespace Prirovan.DigitalLabJournal.Application.Features.Identity.Users.Queries.GetUserPermissions;

/// <summary>The permission tree with the permissions granted to the user beyond its roles selected.</summary>
public sealed class GetUserPermissionsQuery : IRequest<Result<GetUserPermissionsResponse>>
{
    public string? UserId { get; set; }
    public bool LoadingOnDemand { get; set; }

    public sealed class GetUserPermissionsQueryHandler : IRequestHandler<GetUserPermissionsQuery, Result<GetUserPermissionsResponse>>
    {
        private readonly IApplicationDbContext _dbContext;
        private readonly IPermissionService _permissionService;
        private readonly IStringLocalizer<GetUserPermissionsQueryHandler> _localizer;

        public GetUserPermissionsQueryHandler(
            IApplicationDbContext dbContext,
            IPermissionService permissionService,
            IStringLocalizer<GetUserPermissionsQueryHandler> localizer)
        {
            _dbContext = dbContext;
            _permissionService = permissionService;
            _localizer = localizer;
        }

        public async Task<Result<GetUserPermissionsResponse>> Handle(GetUserPermissionsQuery request, CancellationToken cancellationToken)
        {
            // A null or non-GUID ID returns a bad request without touching the database.
            if (!Guid.TryParse(request.UserId, out var userId))
            {
                return Result<GetUserPermissionsResponse>.Response.BadRequest(_localizer["Invalid user ID."], false);
            }

            // AnyAsync only checks existence, so no user row is loaded.
            if (!await _dbContext.Users.AnyAsync(u => u.Id == userId, cancellationToken))
            {
                return Result<GetUserPermissionsResponse>.Response.NotFound(_localizer["Unable to load user."], false);
            }

            // This stays an unexecuted query, so the Contains below is composed into one database
            // query as a subquery instead of loading the claim values first.
            var granted = _dbContext.UserClaims
                .Where(c => c.UserId == userId && c.ClaimType == ApplicationUserManager.PermissionsClaimType)
                .Select(c => c.ClaimValue);
            // Claim values that match no permission name drop out. Duplicate claims add no
            // duplicates, since rows come from the permissions table.
            var selectedPermissions = await _dbContext.ApplicationPermissions
                .Where(p => granted.Contains(p.Name))
                .Select(p => new PermissionItem { Id = p.Id, Name = p.Name })
                .ToListAsync(cancellationToken);

            // The on-demand call receives a fresh query with default values.
            var requestedPermissions = request.LoadingOnDemand
                ? await _permissionService.GetPermissionsOnDemand(new GetPermissionsQuery())
                : await _permissionService.GetAllPermissions();

            // A null payload or permission list from the service becomes an empty
            // RequestedPermissions list.
            return Result<GetUserPermissionsResponse>.Response.Ok(new GetUserPermissionsResponse
            {
                UserId = request.UserId,
                SelectedPermissions = selectedPermissions,
                RequestedPermissions = requestedPermissions.Payload?.Permissions ?? []
            });
        }
    }
}
