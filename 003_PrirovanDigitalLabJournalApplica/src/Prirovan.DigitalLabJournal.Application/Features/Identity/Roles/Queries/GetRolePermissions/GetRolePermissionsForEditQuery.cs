/*
 * Handles a MediatR query that gathers, for one role, the permissions it holds and the permissions
 * the edit screen may choose from. Handle validates the role ID, loads the role with its claims
 * and loads the full permission table. It matches claims to permissions by name, then asks
 * IPermissionService for either a subset on demand or all permissions. Both lists are packed
 * through GetRolePermissionsResponse.MapFromEntity.
 */
using MediatR;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Localization;
using Prirovan.DigitalLabJournal.Application.Common.Contracts.Application;
using Prirovan.DigitalLabJournal.Application.Common.Contracts.Infrastructure.Persistence;
using Prirovan.DigitalLabJournal.Application.Common.Models;
using Prirovan.DigitalLabJournal.Application.Features.Identity.Permissions.Queries.GetPermissions;

namespace Prirovan.DigitalLabJournal.Application.Features.Identity.Roles.Queries.GetRolePermissions;

public sealed class GetRolePermissionsForEditQuery : IRequest<Result<GetRolePermissionsResponse>>
{
    public string RoleId { get; set; }
    /// <summary>
    /// Passed to the permission service only when LoadingOnDemand is true; it is ignored otherwise.
    /// </summary>
    public Guid? PermissionId { get; set; }
    public bool LoadingOnDemand { get; set; }

    public sealed class GetRolePermissionsForEditQueryHandler : IRequestHandler<GetRolePermissionsForEditQuery, Result<GetRolePermissionsResponse>>
    {
        private readonly IApplicationDbContext _dbContext;
        private readonly IPermissionService _permissionService;
        private readonly IStringLocalizer<GetRolePermissionsForEditQueryHandler> _localizer;

        public GetRolePermissionsForEditQueryHandler(
            IApplicationDbContext dbContext,
            IPermissionService permissionService,
            IStringLocalizer<GetRolePermissionsForEditQueryHandler> localizer)
        {
            _dbContext = dbContext;
            _permissionService = permissionService;
            _localizer = localizer;
        }

        public async Task<Result<GetRolePermissionsResponse>> Handle(GetRolePermissionsForEditQuery request, CancellationToken cancellationToken)
        {
            if (string.IsNullOrWhiteSpace(request.RoleId))
            {
                return Result<GetRolePermissionsResponse>.Response.BadRequest(_localizer["Invalid role ID."], false);
            }

            // Role claims are included because they are the source of the selected permissions
            // below.
            var role = await _dbContext.Roles
                .Include(r => r.RoleClaims)
                .Where(r => r.Id.ToString() == request.RoleId)
                .FirstOrDefaultAsync(cancellationToken);

            if (role is null)
            {
                return Result<GetRolePermissionsResponse>.Response.NotFound(_localizer["Unable to load role."], false);
            }

            // The whole permission table is read into memory, so the join below runs in LINQ to
            // Objects.
            var permissions = await _dbContext.ApplicationPermissions
                .ToListAsync(cancellationToken);

            // This is an inner join of claim value to permission name. A claim with no permission
            // of that name is dropped, and a name shared by two permissions yields two items. For
            // example, claims A and B against permissions A (id 1) and C give one item: A with id
            // 1.
            var selectedPermissions = role.RoleClaims
                .Join(
                    permissions,
                    rc => rc.ClaimValue, p => p.Name,
                    (rc, p) => new PermissionItem
                    {
                        Id = p.Id,
                        Name = rc.ClaimValue
                    })
                .ToList();

            List<PermissionItem> requestedPermissions = null;

            if(request.LoadingOnDemand)
            {
                // In either branch requestedPermissions stays null when the service payload is
                // null.
                requestedPermissions = (await _permissionService.GetPermissionsOnDemand(
                    new()
                    {
                        Id = request.PermissionId,
                    }))
                    .Payload?.Permissions;
            }
            else
            {
                requestedPermissions = (await _permissionService.GetAllPermissions()).Payload?.Permissions;
            }

            GetRolePermissionsResponse response = GetRolePermissionsResponse.MapFromEntity(
                role,
                selectedPermissions,
                requestedPermissions);

            return Result<GetRolePermissionsResponse>.Response.Ok(response);
        }
    }
}
