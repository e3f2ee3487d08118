/*
 * Returns a list of PermissionItem trees, initialized empty so it is not null after construction.
 */
namespace Prirovan.DigitalLabJournal.Client.Features.Identity.Permissions.Queries.GetPermissions;

public sealed class GetPermissionsResponse
{
    public List<PermissionItem> Permissions { get; set; } = new();
}
