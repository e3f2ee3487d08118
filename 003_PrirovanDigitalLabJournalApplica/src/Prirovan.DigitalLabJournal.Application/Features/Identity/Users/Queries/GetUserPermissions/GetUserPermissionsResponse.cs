/*
 * Pairs the offered permission tree with the user's directly granted permissions; both lists
 * default to empty.
 */
using Prirovan.DigitalLabJournal.Application.Features.Identity.Permissions.Queries.GetPermissions;

namespace Prirovan.DigitalLabJournal.Application.Features.Identity.Users.Queries.GetUserPermissions;

public sealed class GetUserPermissionsResponse
{
    public string? UserId { get; set; }
    public List<PermissionItem> RequestedPermissions { get; set; } = [];
    public List<PermissionItem> SelectedPermissions { get; set; } = [];
}
