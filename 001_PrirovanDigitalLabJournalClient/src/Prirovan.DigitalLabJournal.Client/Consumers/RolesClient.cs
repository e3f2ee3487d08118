/*
 * Lists, creates, reads and updates roles, and reads a role's permissions, through IApiService at
 * RoleEndpoints URLs. Queries add only their ids and flags to the URL and are never sent as
 * bodies. Create POSTs its command, and update PUTs its command to a URL keyed by the command's
 * Id.
 */
using Prirovan.DigitalLabJournal.Client.Contracts.Consumers;
using Prirovan.DigitalLabJournal.Client.Features.Identity.Roles.Commands.CreateRole;
using Prirovan.DigitalLabJournal.Client.Features.Identity.Roles.Commands.UpdateRole;
using Prirovan.DigitalLabJournal.Client.Features.Identity.Roles.Queries.GetRoleForEdit;
using Prirovan.DigitalLabJournal.Client.Features.Identity.Roles.Queries.GetRoles;
using Prirovan.DigitalLabJournal.Client.Infrastructure.Abstractions.Api;
using Prirovan.DigitalLabJournal.CrossCutting;
using Prirovan.DigitalLabJournal.CrossCutting.Endpoints;

namespace Prirovan.DigitalLabJournal.Client.Consumers;

public sealed class RolesClient : IRolesClient
{
    private readonly IApiService _apiService;
    private readonly RoleEndpoints _endpoints;

    public RolesClient(IApiService apiService, RoleEndpoints endpoints)
    {
        _apiService = apiService;
        _endpoints = endpoints;
    }

    public Task<ApiResponseWrapper<GetRolesResponse>> GetRoles() =>
        _apiService.Get<GetRolesResponse>(_endpoints.GetRoles());

    public Task<ApiResponseWrapper<CreateRoleResponse>> CreateRole(CreateRoleCommand request) =>
        _apiService.Post<CreateRoleCommand, CreateRoleResponse>(_endpoints.CreateRole(), request);

    public Task<ApiResponseWrapper<GetRoleForEditResponse>> GetRole(GetRoleForEditQuery request) =>
        _apiService.Get<GetRoleForEditResponse>(_endpoints.GetRole(request.Id));

    /// <summary>
    /// RoleId, PermissionId and LoadingOnDemand all go into the URL; how they are encoded is up to
    /// RoleEndpoints.
    /// </summary>
    public Task<ApiResponseWrapper<GetRolePermissionsResponse>> GetRolePermissions(GetRolePermissionsForEditQuery request) =>
        _apiService.Get<GetRolePermissionsResponse>(
            _endpoints.GetRolePermissions(request.RoleId, request.PermissionId, request.LoadingOnDemand));

    /// <summary>
    /// The URL id comes from request.Id, so the path and the body always name the same role.
    /// </summary>
    public Task<ApiResponseWrapper<string>> UpdateRole(UpdateRoleCommand request) =>
        _apiService.Put<UpdateRoleCommand, string>(_endpoints.UpdateRole(request.Id), request);
}
