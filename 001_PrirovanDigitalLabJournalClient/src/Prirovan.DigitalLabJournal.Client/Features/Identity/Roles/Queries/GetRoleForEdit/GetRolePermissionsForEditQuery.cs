/*
 * Asks for a role's permissions by role id, with an optional permission id and a load-on-demand
 * flag.
 */
namespace Prirovan.DigitalLabJournal.Client.Features.Identity.Roles.Queries.GetRoleForEdit;

public sealed class GetRolePermissionsForEditQuery
{
    public string RoleId { get; set; }
    public Guid? PermissionId { get; set; }
    public bool LoadingOnDemand { get; set; }
}
