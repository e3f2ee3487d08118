/*
 * A node in the permission tree; Permissions holds its children and starts as an empty list.
 */
namespace Prirovan.DigitalLabJournal.Application.Features.Identity.Permissions.Queries.GetPermissions;

public sealed class PermissionItem
{
    public Guid Id { get; set; }
    public string Name { get; set; } = string.Empty;
    public List<PermissionItem> Permissions { get; set; } = [];
}
