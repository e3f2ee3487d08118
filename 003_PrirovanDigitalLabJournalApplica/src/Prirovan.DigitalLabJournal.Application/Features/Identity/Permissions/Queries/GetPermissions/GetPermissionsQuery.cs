/*
 * Routes a permission request to the permission service. Handle is not async and returns the
 * service's task directly. With LoadingOnDemand set it passes the whole query so the service can
 * read Id; otherwise it calls GetAllPermissions, where Id plays no part.
 */
using MediatR;
using Prirovan.DigitalLabJournal.Application.Common.Contracts.Application;
using Prirovan.DigitalLabJournal.Application.Common.Models;

namespace Prirovan.DigitalLabJournal.Application.Features.Identity.Permissions.Queries.GetPermissions;

/// <summary>The whole permission tree, or (loading on demand) the children of the permission <see cref="Id"/>, the top level when null.</summary>
public sealed class GetPermissionsQuery : IRequest<Result<GetPermissionsResponse>>
{
    public Guid? Id { get; set; }
    public bool LoadingOnDemand { get; set; }

    public sealed class GetPermissionsQueryHandler : IRequestHandler<GetPermissionsQuery, Result<GetPermissionsResponse>>
    {
        private readonly IPermissionService _permissionService;

        public GetPermissionsQueryHandler(IPermissionService permissionService)
        {
            _permissionService = permissionService;
        }

        public Task<Result<GetPermissionsResponse>> Handle(GetPermissionsQuery request, CancellationToken cancellationToken) =>
            request.LoadingOnDemand ? _permissionService.GetPermissionsOnDemand(request) : _permissionService.GetAllPermissions();
    }
}
