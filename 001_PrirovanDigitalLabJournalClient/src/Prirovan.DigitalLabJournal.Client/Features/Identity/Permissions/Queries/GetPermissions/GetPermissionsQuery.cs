/*
 * Asks for permissions by an optional Guid id, with a load-on-demand flag.
 */
namespace Prirovan.DigitalLabJournal.Client.Features.Identity.Permissions.Queries.GetPermissions;

public sealed class GetPermissionsQuery
{
    public Guid? Id { get; set; }
    public bool LoadingOnDemand { get; set; }
}
