/*
 * One role entry: a string id, a name, and flags for static and default roles.
 */
namespace Prirovan.DigitalLabJournal.Client.Features.Identity.Roles.Queries.GetRoles;

public sealed class RoleItem
{
    public string Id { get; set; }
    public string Name { get; set; }
    public bool IsStatic { get; set; }
    public bool IsDefault { get; set; }
}
