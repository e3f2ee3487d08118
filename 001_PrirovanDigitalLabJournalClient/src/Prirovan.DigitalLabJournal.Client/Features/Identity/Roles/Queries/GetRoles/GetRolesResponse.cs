/*
 * Returns a list of RoleItem entries that starts empty.
 */
namespace Prirovan.DigitalLabJournal.Client.Features.Identity.Roles.Queries.GetRoles;

public sealed class GetRolesResponse
{
    public List<RoleItem> Roles { get; set; } = new();
}
