/*
 * Body of an add-group request: the target department, the group name and the journal ids to link.
 */
namespace Prirovan.DigitalLabJournal.Application.Groups.AddGroups;
public sealed record AddGroupApiRequest
{
    public Guid DepartmentId { get; set; }
    public string? Name { get; set; }

    public List<Guid> JournalIds { get; set; } = new List<Guid>();
}
