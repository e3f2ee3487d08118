/*
 * Contract for listing, creating and editing roles and reading role permissions, implemented by
 * RolesClient. Queries and the update's Id become parts of the URL, while create and update
 * commands travel as request bodies.
 */
using Prirovan.DigitalLabJournal.Client.Features.Identity.Roles.Commands.CreateRole;
using Prirovan.DigitalLabJournal.Client.Features.Identity.Roles.Commands.UpdateRole;
using Prirovan.DigitalLabJournal.Client.Features.Identity.Roles.Queries.GetRoleForEdit;
using Prirovan.DigitalLabJournal.Client.Features.Identity.Roles.Queries.GetRoles;
using Prirovan.DigitalLabJournal.CrossCutting;

namespace Prirovan.DigitalLabJournal.Client.Contracts.Consumers;

public interface IRolesClient
{
    Task<ApiResponseWrapper<GetRolesResponse>> GetRoles();
    Task<ApiResponseWrapper<CreateRoleResponse>> CreateRole(CreateRoleCommand request);
    Task<ApiResponseWrapper<GetRoleForEditResponse>> GetRole(GetRoleForEditQuery request);
    Task<ApiResponseWrapper<GetRolePermissionsResponse>> GetRolePermissions(GetRolePermissionsForEditQuery request);
    Task<ApiResponseWrapper<string>> UpdateRole(UpdateRoleCommand request);
}
