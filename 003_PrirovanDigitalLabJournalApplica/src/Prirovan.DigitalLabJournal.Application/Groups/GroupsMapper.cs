/*
 * Converts between group API requests, group database objects and GroupResponse. The create and
 * edit paths build link objects through GroupJournalsMapper and use the repositories only to
 * obtain new instances. The response paths either pair each group with a department from a
 * supplied list, or, for a single group, read the department from the group itself and add journal
 * details for its links.
 */
using Prirovan.DigitalLabJournal.Application.Database.Abstractions.Identities.Dbo;
using Prirovan.DigitalLabJournal.Application.Database.Abstractions.Journals.Dbo;
using Prirovan.DigitalLabJournal.Application.Database.Abstractions.Journals.Repositories;
using Prirovan.DigitalLabJournal.Application.Groups.AddGroups;
using Prirovan.DigitalLabJournal.Application.Groups.EditGroup;
using Prirovan.DigitalLabJournal.Application.GroupJournals;

namespace Prirovan.DigitalLabJournal.Application.Groups;
public sealed class GroupsMapper
{
    private readonly GroupJournalsMapper _groupJournalsMapper;

    public  GroupsMapper(GroupJournalsMapper groupJournalsMapper)
    {
        _groupJournalsMapper = groupJournalsMapper;
    }

    public IGroupDbObject MapCreate(IGroupRepository groupFacotry,IGroupJournalRepository groupJournalFactory,AddGroupApiRequest apiRequest)
    {
        var result = groupFacotry.GetInstance();

        result.DepartmentId = apiRequest.DepartmentId;
        // Trim relies on a non-null name, which the basic validators' NotEmpty rule requires;
        // surrounding spaces are dropped before the name is stored.
        result.Name = apiRequest.Name.Trim();

        var groupJournalDbObjects = _groupJournalsMapper.MapCreate(groupJournalFactory, apiRequest.JournalIds);

        foreach(var groupJournalDbObject in groupJournalDbObjects)
        {
            result.GroupJournals.Add(groupJournalDbObject);
        }

        return result;
    }

    public IGroupDbObject MapEdit(IGroupDbObject group, IGroupJournalRepository groupJournalFactory, EditGroupApiRequest apiRequest)
    {
        group.DepartmentId = apiRequest.DepartmentId;
        group.Name = apiRequest.Name.Trim();
        // Clearing first makes the request list the complete new set: links {A, B} with request
        // [B, C] become newly created links for B and C.
        group.GroupJournals.Clear();

        var groupJournalDbObjects = _groupJournalsMapper.MapCreate(groupJournalFactory, apiRequest.JournalIds);

        foreach(var groupJournalDbObject in groupJournalDbObjects)
        {
            group.GroupJournals.Add(groupJournalDbObject);
        }

        return group;
    }

    public List<GroupResponse> Map(IReadOnlyList<IGroupDbObject> groupDbObject, IReadOnlyList<IDepartmentDbObject> departmentDbObjects)
    {
        return groupDbObject.Select(o =>
        {
            // First throws when a group's department is absent, so departmentDbObjects must cover
            // every DepartmentId among the groups.
            var departmentDbObject = departmentDbObjects.First(d => d.Id.Equals(o.DepartmentId));
            return  Map(o, departmentDbObject);
        }).ToList();
    }

    public GroupResponse Map(IGroupDbObject groupDbObject, IDepartmentDbObject departmentDbObject)
    {
        return new GroupResponse()
        {
            Id = groupDbObject.Id!.Value,
            DepartmentId = groupDbObject.DepartmentId,
            DepartmentName = departmentDbObject.Name,
            Name = groupDbObject.Name,
        };
    }

    public GroupResponse Map(IGroupDbObject groupDbObject, IReadOnlyList<IJournalDbObject> journalDbObjects)
    {
        GroupResponse result = new GroupResponse();

        // Id!.Value throws when the group has no Id; the manager maps only objects it loaded or
        // got back from the repository's Add or Edit.
        result.Id = groupDbObject.Id!.Value;
        result.DepartmentId = groupDbObject.DepartmentId;
        // The department name comes from the group's Department reference here, not from a
        // separate department list as in the list overload.
        result.DepartmentName = groupDbObject.Department.Name;
        result.Name = groupDbObject.Name;

        var groupJournals = _groupJournalsMapper.Map(groupDbObject.GroupJournals, journalDbObjects);

        foreach(var groupJournal in groupJournals) 
        {
            result.GroupJournals.Add(groupJournal);
        }


        return result; 
    }
}
