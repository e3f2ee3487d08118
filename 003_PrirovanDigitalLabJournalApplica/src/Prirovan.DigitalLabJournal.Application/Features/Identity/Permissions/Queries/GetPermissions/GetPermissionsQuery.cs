namespace Prirovan.DigitalLabJournal.Application.Features.Identity.Permissions.Queries.GetPermissions;

public sealed class GetPermissionsQuery
{
    public Guid? Id { get; set; }
}
