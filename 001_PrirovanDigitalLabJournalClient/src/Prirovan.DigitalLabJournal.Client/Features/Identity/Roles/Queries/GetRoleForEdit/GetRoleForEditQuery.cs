namespace Prirovan.DigitalLabJournal.Client.Features.Identity.Roles.Queries.GetRoleForEdit;

public sealed class GetRoleForEditQuery
{
    public string Id { get; set; }
}
