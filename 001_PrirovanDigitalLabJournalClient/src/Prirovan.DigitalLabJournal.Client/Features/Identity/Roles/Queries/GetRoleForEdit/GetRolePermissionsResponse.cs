/*
 * Returns two PermissionItem lists for a role, the requested permissions and the selected ones,
 * both starting empty; GetUserPermissionsResponse has the same shape.
 */
using Prirovan.DigitalLabJournal.Client.Features.Identity.Permissions.Queries.GetPermissions;

namespace Prirovan.DigitalLabJournal.Client.Features.Identity.Roles.Queries.GetRoleForEdit;

public sealed class GetRolePermissionsResponse
{
    public List<PermissionItem> RequestedPermissions { get; set; } = new();
    public List<PermissionItem> SelectedPermissions { get; set; } = new();
}
