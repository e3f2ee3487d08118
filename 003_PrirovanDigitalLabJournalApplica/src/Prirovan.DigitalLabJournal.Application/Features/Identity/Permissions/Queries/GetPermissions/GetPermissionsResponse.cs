/*
 * Holds the returned permissions; the list starts empty rather than null.
 */
namespace Prirovan.DigitalLabJournal.Application.Features.Identity.Permissions.Queries.GetPermissions;

public sealed class GetPermissionsResponse
{
    public List<PermissionItem> Permissions { get; set; } = [];
}
