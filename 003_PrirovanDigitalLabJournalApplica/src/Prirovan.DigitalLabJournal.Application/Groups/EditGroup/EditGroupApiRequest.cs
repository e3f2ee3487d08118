/*
 * Body of an edit-group request: which group to change, plus its new department, name and full
 * journal id list.
 */
namespace Prirovan.DigitalLabJournal.Application.Groups.EditGroup;
public class EditGroupApiRequest
{
    public Guid GroupId { get; set; }

    public Guid DepartmentId { get; set; }

    public string? Name { get; set; }

    public List<Guid> JournalIds { get; set; } = new List<Guid>();
}
