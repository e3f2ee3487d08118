/*
 * Returns a role's id, name, default flag and concurrency stamp; the role's permissions come
 * through GetRolePermissionsResponse.
 */
namespace Prirovan.DigitalLabJournal.Client.Features.Identity.Roles.Queries.GetRoleForEdit;

public sealed class GetRoleForEditResponse
{
    public string Id { get; set; }
    public string Name { get; set; }
    public bool IsDefault { get; set; }
    public string ConcurrencyStamp { get; set; }
}
