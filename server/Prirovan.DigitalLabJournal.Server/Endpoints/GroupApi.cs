/*
 * Maps group routes onto GroupsManager. Reads need no specific permission, while create, edit and
 * delete each require the matching Permissions.Groups policy, a name PermissionHelper also
 * produces.
 */
using Prirovan.DigitalLabJournal.Application.Groups;
using Prirovan.DigitalLabJournal.Application.Groups.AddGroups;
using Prirovan.DigitalLabJournal.Application.Groups.EditGroup;
using Prirovan.DigitalLabJournal.Server.Web;

namespace Prirovan.DigitalLabJournal.Server.Endpoints;

/// <summary>Routes of <see cref="CrossCutting.Endpoints.GroupEndpoints"/>.</summary>
internal static class GroupApi
{
    public static IEndpointRouteBuilder MapGroupApi(this IEndpointRouteBuilder api)
    {
        api.MapGet("groups", (GroupsManager manager) => manager.GetAll().ToHttpResult());
        // The :guid constraint makes a non-GUID segment miss the route, which gives 404 rather
        // than a binding failure.
        api.MapGet("groups/{groupId:guid}", (Guid groupId, GroupsManager manager) => manager.Get(groupId).ToHttpResult());
        api.MapPost("groups", (AddGroupApiRequest request, GroupsManager manager) => manager.Add(request).ToHttpResult())
            .RequireAuthorization("Permissions.Groups.Create");
        // The handler takes no groupId, so the path value only selects the route and the manager
        // works from the request body.
        api.MapPut("groups/{groupId:guid}", (EditGroupApiRequest request, GroupsManager manager) => manager.Edit(request).ToHttpResult())
            .RequireAuthorization("Permissions.Groups.Edit");
        api.MapDelete("groups/{groupId:guid}", (Guid groupId, GroupsManager manager) => manager.Delete(groupId).ToHttpResult())
            .RequireAuthorization("Permissions.Groups.Delete");

        return api;
    }
}
