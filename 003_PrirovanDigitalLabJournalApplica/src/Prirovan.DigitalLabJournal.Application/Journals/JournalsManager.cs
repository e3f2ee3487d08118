/*
 * Handles reading, creating, locking, unlocking and deleting journals, and wraps each outcome in a
 * Result. Each operation loads journals through the journal repositories and joins in department,
 * user, active-version and row data from the identity and journal repositories. JournalsMapper
 * then turns the result into responses. Lock and unlock change the stored journal through the
 * mapper and repository. Both then reload it through GetJournal, so the caller gets a full, fresh
 * response. The current time comes from the injected provider and the acting user from the HTTP
 * context.
 */
#region

using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Localization;
using Prirovan.DigitalLabJournal.Application.Common.Contracts.Infrastructure.DateAndTime;
using Prirovan.DigitalLabJournal.Application.Common.Extensions;
using Prirovan.DigitalLabJournal.Application.Common.Models;
using Prirovan.DigitalLabJournal.Application.Database.Abstractions.Identities;
using Prirovan.DigitalLabJournal.Application.Database.Abstractions.Journals;
using Prirovan.DigitalLabJournal.Application.Database.Abstractions.Journals.Dbo;
using Prirovan.DigitalLabJournal.CrossCutting.Enums;

#endregion

namespace Prirovan.DigitalLabJournal.Application.Journals;

internal sealed class JournalsManager
{
    private readonly IStringLocalizer<JournalsManager> _localizer;
    private readonly IJournalServiceLocator _serviceLocator;
    private readonly IIdentitiesServiceLocator _serviceLocatorIdentities;
    private readonly JournalsMapper _mapper;
    private readonly IDateTimeOffsetProvider _dateTimeOffsetProvider;
    private readonly IHttpContextAccessor _httpContextAccessor;

    public JournalsManager(IStringLocalizer<JournalsManager> localizer, IJournalServiceLocator serviceLocator, IIdentitiesServiceLocator serviceLocatorIdentities, JournalsMapper mapper,
        IDateTimeOffsetProvider dateTimeOffsetProvider, IHttpContextAccessor httpContextAccessor)
    {
        _localizer = localizer;
        _serviceLocator = serviceLocator;
        _serviceLocatorIdentities = serviceLocatorIdentities;
        _mapper = mapper;
        _dateTimeOffsetProvider = dateTimeOffsetProvider;
        _httpContextAccessor = httpContextAccessor;
    }

    public Result<IEnumerable<JournalResponse>> GetAllJournals(List<JournalStatus> statuses, string groupName, string departmentName)
    {
        // An empty filter defaults to unlocked journals. This adds to the caller's own list, so an
        // empty list passed in comes back holding Unlocked.
        if (!statuses.Any())
        {
            statuses.Add(JournalStatus.Unlocked);
        }

        var journals = _serviceLocator.JournalRepository.GetAll(statuses, groupName, departmentName);
        var departments = _serviceLocatorIdentities.Departments.GetAll();
        var journalIds = journals
            .Select(journal => journal.Id!.Value)
            .ToList();
        // Returns a map from journal id to the version that is active at the current time.
        // Journals missing from the map get no active version in the response.
        var journalIdsWithActiveVersionId = _serviceLocator.JournalVersionRepository.GetJournalIdsWithActiveVersionId(journalIds, _dateTimeOffsetProvider.GetNow());
        // Looks up rows for the whole batch at once. Any journal listed here is reported as
        // neither editable nor deletable.
        var journalsWhichHasRow = _serviceLocator.JournalRowRepository.CheckWhichJournalHasRow(journalIds);
        var journalsApi = _mapper.Map(journals, journalIdsWithActiveVersionId, journalsWhichHasRow, departments);
        return Result<IEnumerable<JournalResponse>>.Response.Ok(journalsApi);
    }

    public Result<JournalResponse> GetJournal(Guid journalId)
    {
        var journal = _serviceLocator.JournalRepository.Get(journalId);
        if (journal is null)
        {
            return Result<JournalResponse>.Response.NotFound(_localizer["Journal with ID '{0}' was not found.", journalId]);
        }

        var department = _serviceLocatorIdentities.Departments.Get(journal.DepartmentId);
        var activeJournalVersion = _serviceLocator.JournalVersionRepository.GetLastActiveVersionOfJournal(journalId, _dateTimeOffsetProvider.GetNow());
        // Stays empty when the journal is unlocked. It becomes null if a locker id is set but no
        // user is found.
        var lockedByName = "";
        if (journal.LockedById != null)
        {
            lockedByName = _serviceLocatorIdentities.Users.Get((Guid)journal.LockedById)?.FullName;
        }

        var hasRow = _serviceLocator.JournalRowRepository.CheckJournalHasRow(journalId);
        var apiResponse = _mapper.Map(journal, activeJournalVersion?.Id, department, hasRow, lockedByName);
        return Result<JournalResponse>.Response.Ok(apiResponse);
    }

    public Result<IEnumerable<JournalResponse>> GetJournalsOfDepartment(Guid departmentId)
    {
        // An empty department id returns an empty list without querying the repository.
        if (departmentId == Guid.Empty)
        {
            return Result<IEnumerable<JournalResponse>>.Response.Ok(new List<JournalResponse>());
        }

        var journals = _serviceLocator.JournalRepository.GetJournalsOfDepartment(departmentId);
        // This mapping has no department, version or row data. DepartmentName is therefore empty,
        // ActiveVersionId is null, and both flags are true.
        var journalsApi = _mapper.Map(journals);
        return Result<IEnumerable<JournalResponse>>.Response.Ok(journalsApi);
    }

    public Result<JournalResponse> AddJournal(AddJournalApiRequest apiRequest)
    {
        var journalFactory = _mapper.MapAdd(_serviceLocator.JournalRepository, apiRequest);
        var createdJournal = _serviceLocator.JournalRepository.AddJournal(journalFactory);
        var department = _serviceLocatorIdentities.Departments.Get(createdJournal.DepartmentId);
        // A freshly created journal has no active version and no rows, so it is mapped as editable
        // and deletable.
        var journal = _mapper.Map(createdJournal, null, department, false);
        return Result<JournalResponse>.Response.Created(journal);
    }

    public Result<JournalResponse> UpdateStatus(Guid journalId, UpdateJournalStatusApiRequest updateJournalStatusApi)
    {
        var journal = _serviceLocator.JournalRepository.Get(journalId);
        if (journal is null)
        {
            return Result<JournalResponse>.Response.NotFound(_localizer["Journal with ID '{0}' was not found.", journalId]);
        }

        // Any status other than Locked or Unlocked throws instead of returning a failed Result.
        return updateJournalStatusApi.Status switch
        {
            JournalStatus.Locked => Lock(journal),
            JournalStatus.Unlocked => Unlock(journal),
            _ => throw new ArgumentOutOfRangeException(nameof(updateJournalStatusApi.Status))
        };
    }

    private Result<JournalResponse> Lock(IJournalDbObject journal)
    {
        if (journal.IsLocked)
        {
            // Locking a journal that is already locked returns Gone, and nothing is written.
            return Result<JournalResponse>.Response.Gone(_localizer["Journal '{0}' (QM-Code: '{1}', ID: '{2}') is already locked.", journal.Name, journal.QMCode, journal.Id]);
        }

        var now = _dateTimeOffsetProvider.GetNow();
        // The locker is the user id taken from the current HTTP request.
        var lockedBy = _httpContextAccessor.GetUserIdAsGuid();
        var journalToLock = _mapper.MapLock(journal, now, lockedBy);
        _serviceLocator.JournalRepository.Lock(journalToLock);
        // Reloads through GetJournal so the response includes the new lock time and the locker's
        // full name.
        return GetJournal(journal.Id!.Value);
    }

    private Result<JournalResponse> Unlock(IJournalDbObject journal)
    {
        if (!journal.IsLocked)
        {
            // Unlocking a journal that is not locked also returns Gone.
            return Result<JournalResponse>.Response.Gone(_localizer["Journal '{0}' (QM-Code: '{1}', ID: '{2}') is already unlocked.", journal.Name, journal.QMCode, journal.Id]);
        }

        var journalToUnlock = _mapper.MapUnlock(journal);
        _serviceLocator.JournalRepository.Unlock(journalToUnlock);
        return GetJournal(journal.Id!.Value);
    }

    public Result<bool> Delete(Guid journalId)
    {
        var journal = _serviceLocator.JournalRepository.Get(journalId);
        if (journal is null)
        {
            return Result<bool>.Response.NotFound(_localizer["Journal with ID '{0}' was not found.", journalId]);
        }

        // A journal that has any row cannot be deleted, and the result is Locked.
        if (_serviceLocator.JournalRowRepository.CheckJournalHasRow(journalId))
        {
            return Result<bool>.Response.Locked(_localizer["Journal '{0}' (QM-Code: '{1}', ID: '{2}') has row.", journal.Name, journal.QMCode, journalId]);
        }

        _serviceLocator.JournalRepository.Delete(journal);
        return Result<bool>.Response.NoContent();
    }
}
