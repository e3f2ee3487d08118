/*
 * Packages a role's ID with two permission lists: the ones the role holds and the ones offered for
 * selection. MapFromEntity takes both lists as built by the caller.
 */
using Prirovan.DigitalLabJournal.Application.Common.Models;
using Prirovan.DigitalLabJournal.Application.Entities.Identity;
using Prirovan.DigitalLabJournal.Application.Features.Identity.Permissions.Queries.GetPermissions;

namespace Prirovan.DigitalLabJournal.Application.Features.Identity.Roles.Queries.GetRolePermissions;

public sealed class GetRolePermissionsResponse : AuditableDto
{
    public string RoleId { get; set; }
    /// <summary>
    /// The empty-list defaults last only until MapFromEntity assigns the caller's lists, which
    /// replace them, null included.
    /// </summary>
    public IReadOnlyList<PermissionItem> RequestedPermissions { get; set; } = new List<PermissionItem>();
    public IReadOnlyList<PermissionItem> SelectedPermissions { get; set; } = new List<PermissionItem>();

    public static GetRolePermissionsResponse MapFromEntity(
        DrasalixRole? role,
        List<PermissionItem> selectedPermissions,
        List<PermissionItem> requestedPermissions)
    {
        return new GetRolePermissionsResponse()
        {
            RoleId = role.Id.ToString(),
            SelectedPermissions = selectedPermissions,
            RequestedPermissions = requestedPermissions,
        };
    }
}
