/*
 * Application service for group create, read, update and delete. Each method works through
 * repositories on the journal service locator and fetches departments from the identities locator
 * or journals from the journal repository. GroupsMapper turns the result into GroupResponse,
 * wrapped in a Result with a status such as Ok, Created, NotFound or NoContent. Get and Delete
 * check for a missing group and return a localized NotFound. Journal details in responses are
 * loaded separately by id and joined to the group's links by the mapper.
 */
using Microsoft.Extensions.Localization;
using Prirovan.DigitalLabJournal.Application.Common.Models;
using Prirovan.DigitalLabJournal.Application.Database.Abstractions.Identities;
using Prirovan.DigitalLabJournal.Application.Database.Abstractions.Journals;
using Prirovan.DigitalLabJournal.Application.Groups.AddGroups;
using Prirovan.DigitalLabJournal.Application.Groups.EditGroup;

namespace Prirovan.DigitalLabJournal.Application.Groups;

internal sealed class GroupsManager
{
    private readonly IStringLocalizer<GroupsManager> _localizer;
    private readonly IJournalServiceLocator _serviceLocator;   
    private readonly IIdentitiesServiceLocator _identitiesServiceLocator;
    private readonly GroupsMapper _mapper;


    public GroupsManager(
        IStringLocalizer<GroupsManager> localizer,
        IJournalServiceLocator serviceLocator,      
        IIdentitiesServiceLocator identitiesServiceLocator,
        GroupsMapper mapper)
    {
        _localizer = localizer;
        _serviceLocator = serviceLocator;      
        _identitiesServiceLocator = identitiesServiceLocator;
        _mapper = mapper;
    }
    public Result<IEnumerable<GroupResponse>> GetAll()
    {

        var dbFamilies = _serviceLocator.GroupRepository.GetAll();

        // One id is taken per group, so several groups in the same department repeat that id; the
        // mapper later matches each group to its department by id.
        var departmentIds = dbFamilies.Select(o => o.DepartmentId);

        var departments = _identitiesServiceLocator.Departments.GetAll(departmentIds);

        List<GroupResponse> result = _mapper.Map(dbFamilies, departments);

        return Result<IEnumerable<GroupResponse>>.Response.Ok(result);
    }

    public Result<GroupResponse> Get(Guid groupId)
    {
        var group = _serviceLocator.GroupRepository.Get(groupId);

        if(group is null)
        {
            return Result<GroupResponse>.Response.NotFound(_localizer["Group with ID '{0}' was not found.", groupId],includeMessageInErrors: false);
        }

        // Ids come from the group's link records, so the response describes only journals
        // currently linked to it.
        var journalIds = group.GroupJournals.Select(o => o.JournalId);
        var journalDbObjects = _serviceLocator.JournalRepository.GetAll(journalIds);

        var result = _mapper.Map(group,journalDbObjects);
       
        return Result<GroupResponse>.Response.Ok(result);
    }

    public Result<GroupResponse> Add(AddGroupApiRequest apiRequest)
    {
        // The repositories are handed to the mapper only so it can get fresh group and link
        // instances; nothing is stored until GroupRepository.Add below.
        var dbObject = _mapper.MapCreate(_serviceLocator.GroupRepository, _serviceLocator.GroupJournalRepository, apiRequest);

        var createdObject = _serviceLocator.GroupRepository.Add(dbObject);

        // Journal details are loaded from the request ids, which the mapper then joins to the
        // links of the created group.
        var journals = _serviceLocator.JournalRepository.GetAll(apiRequest.JournalIds);

        var result = _mapper.Map(createdObject, journals);

        return Result<GroupResponse>.Response.Created(result);
    }

    public Result<GroupResponse> Edit(EditGroupApiRequest apiRequest)
    {
        var dbObject = _serviceLocator.GroupRepository.Get(apiRequest.GroupId);
       
        // MapEdit changes the loaded object in place, so its department, name and journal links
        // take the request's values before Edit stores it.
        var mappedDbObject = _mapper.MapEdit(dbObject,_serviceLocator.GroupJournalRepository,apiRequest);
     
        var edittedObject = _serviceLocator.GroupRepository.Edit(mappedDbObject);

        var journals = _serviceLocator.JournalRepository.GetAll(apiRequest.JournalIds);

        var result = _mapper.Map(edittedObject, journals);

        return Result<GroupResponse>.Response.Ok(result);
    }

    public Result<bool> Delete(Guid groupId)
    {
        // The group is loaded first so that a missing id returns NotFound instead of reaching
        // Delete.
        var dbObject = _serviceLocator.GroupRepository.Get(groupId);

        if(dbObject is null)
        {
            return Result<bool>.Response.NotFound(_localizer["Group with ID '{0}' was not found.", groupId], includeMessageInErrors: false);
        }

        _serviceLocator.GroupRepository.Delete(dbObject);

        return Result<bool>.Response.NoContent(true);      
    }
}
