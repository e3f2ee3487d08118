using Prirovan.DigitalLabJournal.Application.Groups;
using Prirovan.DigitalLabJournal.Application.Groups.EditGroup;

namespace Prirovan.DigitalLabJournal.Client.Infrastructure.Groups;

public sealed class GroupsMapper
{
    public EditGroupApiRequest Map(GroupResponse group)
    {
        return new EditGroupApiRequest
        {
            GroupId = group.Id,
            DepartmentId = group.DepartmentId,
            Name = group.Name,
            JournalIds = group.GroupJournals.Where(x => x.Journal != null).Select(x => x.Journal!.Id).ToList()
        };
    }
}
