/*
 * Like CreateRoleCommand, but adds the role's string id and a concurrency stamp, a field that
 * GetRoleForEditResponse also carries.
 */
namespace Prirovan.DigitalLabJournal.Client.Features.Identity.Roles.Commands.UpdateRole;

public sealed class UpdateRoleCommand
{
    public string Id { get; set; }
    public string Name { get; set; }
    public bool IsDefault { get; set; }
    public List<Guid> SelectedPermissionIds { get; set; } = new();
    public string ConcurrencyStamp { get; set; }
}
