/*
 * Carries a new role's name, its default flag and the ids of its chosen permissions, a list that
 * starts empty.
 */
namespace Prirovan.DigitalLabJournal.Client.Features.Identity.Roles.Commands.CreateRole;

public sealed class CreateRoleCommand
{
    public string Name { get; set; }
    public bool IsDefault { get; set; }
    public List<Guid> SelectedPermissionIds { get; set; } = new();
}
