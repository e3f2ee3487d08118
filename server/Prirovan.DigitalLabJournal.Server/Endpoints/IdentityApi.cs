/*
 * Maps role, permission and user administration under identity, each route sending a MediatR
 * request and converting the result with ToHttpResult. The group requires the administrator role
 * that DatabaseSeeder names. Where a route has an id in its path, that id is put into the request
 * before it is sent, so the URL id wins over any id in the body, and optional query flags default
 * to false when absent.
 */
using MediatR;
using Prirovan.DigitalLabJournal.Application.Features.Identity.Permissions.Queries.GetPermissions;
using Prirovan.DigitalLabJournal.Application.Features.Identity.Roles.Commands.CreateRole;
using Prirovan.DigitalLabJournal.Application.Features.Identity.Roles.Commands.UpdateRole;
using Prirovan.DigitalLabJournal.Application.Features.Identity.Roles.Queries.GetRoleForEdit;
using Prirovan.DigitalLabJournal.Application.Features.Identity.Roles.Queries.GetRolePermissions;
using Prirovan.DigitalLabJournal.Application.Features.Identity.Roles.Queries.GetRoles;
using Prirovan.DigitalLabJournal.Application.Features.Identity.Users.Commands.CreateUser;
using Prirovan.DigitalLabJournal.Application.Features.Identity.Users.Commands.DeleteUser;
using Prirovan.DigitalLabJournal.Application.Features.Identity.Users.Commands.GrantOrRevokeUserPermissions;
using Prirovan.DigitalLabJournal.Application.Features.Identity.Users.Commands.UpdateUser;
using Prirovan.DigitalLabJournal.Application.Features.Identity.Users.Queries.GetUserForEdit;
using Prirovan.DigitalLabJournal.Application.Features.Identity.Users.Queries.GetUserPermissions;
using Prirovan.DigitalLabJournal.Application.Features.Identity.Users.Queries.GetUsers;
using Prirovan.DigitalLabJournal.Server.Persistence;
using Prirovan.DigitalLabJournal.Server.Web;

namespace Prirovan.DigitalLabJournal.Server.Endpoints;

/// <summary>Routes of <see cref="CrossCutting.Endpoints.RoleEndpoints"/>, <see cref="CrossCutting.Endpoints.PermissionEndpoints"/>
/// and <see cref="CrossCutting.Endpoints.UserEndpoints"/>; for administrators only.</summary>
internal static class IdentityApi
{
    public static IEndpointRouteBuilder MapIdentityApi(this IEndpointRouteBuilder api)
    {
        // MapGroup prefixes each route with identity, matching RoleEndpoints, PermissionEndpoints
        // and UserEndpoints, and its role requirement applies to every route below.
        var identity = api.MapGroup("identity").RequireAuthorization(policy => policy.RequireRole(DatabaseSeeder.AdministratorRoleName));

        identity.MapGet("roles", (ISender sender) => sender.Send(new GetRolesQuery()).ToHttpResult());
        identity.MapPost("roles", (CreateRoleCommand command, ISender sender) => sender.Send(command).ToHttpResult());
        // roleId has no constraint, so any segment matches and is passed on as the string given.
        identity.MapGet("roles/{roleId}", (string roleId, ISender sender) => sender.Send(new GetRoleForEditQuery { Id = roleId }).ToHttpResult());
        // The with expression copies the command with the path id, so an id in the body is
        // replaced; PUT identity/roles/r1 with r2 in the body updates r1.
        identity.MapPut("roles/{roleId}", (string roleId, UpdateRoleCommand command, ISender sender) => sender.Send(command with { Id = roleId }).ToHttpResult());
        // Both query values are optional: a missing permissionId stays null and a missing
        // loadingOnDemand becomes false.
        identity.MapGet("roles/{roleId}/permissions", (string roleId, Guid? permissionId, bool? loadingOnDemand, ISender sender) =>
            sender.Send(new GetRolePermissionsForEditQuery { RoleId = roleId, PermissionId = permissionId, LoadingOnDemand = loadingOnDemand ?? false }).ToHttpResult());

        identity.MapGet("permissions", (Guid? id, bool? loadingOnDemand, ISender sender) =>
            sender.Send(new GetPermissionsQuery { Id = id, LoadingOnDemand = loadingOnDemand ?? false }).ToHttpResult());

        // User routes mirror the role routes with string ids, and path ids again replace body ids.
        identity.MapGet("users", (ISender sender) => sender.Send(new GetUsersQuery()).ToHttpResult());
        identity.MapPost("users", (CreateUserCommand command, ISender sender) => sender.Send(command).ToHttpResult());
        identity.MapGet("users/{userId}", (string userId, ISender sender) => sender.Send(new GetUserForEditQuery { Id = userId }).ToHttpResult());
        identity.MapPut("users/{userId}", (string userId, UpdateUserCommand command, ISender sender) => sender.Send(command with { Id = userId }).ToHttpResult());
        // DELETE reads no body; the id comes from the path only.
        identity.MapDelete("users/{userId}", (string userId, ISender sender) => sender.Send(new DeleteUserCommand { Id = userId }).ToHttpResult());
        identity.MapGet("users/{userId}/permissions", (string userId, bool? loadingOnDemand, ISender sender) =>
            sender.Send(new GetUserPermissionsQuery { UserId = userId, LoadingOnDemand = loadingOnDemand ?? false }).ToHttpResult());
        // Here the path id is assigned to the bound command in place instead of copied with with;
        // either way the handler sees the URL's id.
        identity.MapPut("users/{userId}/permissions", (string userId, GrantOrRevokeUserPermissionsCommand command, ISender sender) =>
        {
            command.UserId = userId;
            return sender.Send(command).ToHttpResult();
        });

        return api;
    }
}
