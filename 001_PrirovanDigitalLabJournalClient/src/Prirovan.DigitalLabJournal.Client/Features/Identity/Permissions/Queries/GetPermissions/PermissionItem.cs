/*
 * A recursive permission node: each item has an id, a name, a custom flag and a child list that
 * starts empty.
 */
namespace Prirovan.DigitalLabJournal.Client.Features.Identity.Permissions.Queries.GetPermissions;

public sealed class PermissionItem
{
    public Guid Id { get; set; }
    public string Name { get; set; }
    public bool IsCustomPermission { get; set; }
    public List<PermissionItem> Permissions { get; set; } = new();
}
