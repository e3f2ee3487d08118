/*
 * Has the same shape as GetRolePermissionsResponse but for a user: requested and selected
 * PermissionItem lists, each initialized to an empty list.
 */
using Prirovan.DigitalLabJournal.Client.Features.Identity.Permissions.Queries.GetPermissions;

namespace Prirovan.DigitalLabJournal.Client.Features.Identity.Users.Queries.GetUserPermissions;

public sealed class GetUserPermissionsResponse
{
    public List<PermissionItem> RequestedPermissions { get; set; } = new();
    public List<PermissionItem> SelectedPermissions { get; set; } = new();
}
