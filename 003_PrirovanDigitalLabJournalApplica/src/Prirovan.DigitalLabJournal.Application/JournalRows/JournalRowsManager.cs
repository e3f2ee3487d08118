/*
 * Serves reads, adds and edits of journal rows. It combines journal repositories from the journal
 * service locator, user lookups from the identity locator, the current user ID from the HTTP
 * context and the current time from the date provider. The gathered data goes to JournalRowMapper,
 * which builds the responses. When a row's version is the journal's last active version, the reads
 * also find that version's last inserted row ID and pass it to the mapper. Outcomes are wrapped in
 * Result as NotFound, Ok or Created.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Localization;
using Prirovan.DigitalLabJournal.Application.Common.Contracts.Infrastructure.DateAndTime;
using Prirovan.DigitalLabJournal.Application.Common.Extensions;
using Prirovan.DigitalLabJournal.Application.Common.Models;
using Prirovan.DigitalLabJournal.Application.Database.Abstractions.Identities;
using Prirovan.DigitalLabJournal.Application.Database.Abstractions.Journals;
using Prirovan.DigitalLabJournal.Application.JournalRows.AddJournalRow;
using Prirovan.DigitalLabJournal.Application.JournalRows.EditJournalRow;

namespace Prirovan.DigitalLabJournal.Application.JournalRows;

internal sealed class JournalRowsManager
{
    private readonly IStringLocalizer<JournalRowsManager> _localizer;
    private readonly IDateTimeOffsetProvider _utcDateTimeProvider;
    private readonly IHttpContextAccessor _httpContextAccessor;
    private readonly IJournalServiceLocator _serviceLocator;
    private readonly IIdentitiesServiceLocator _identityServiceLocator;
    private readonly JournalRowMapper _mapper;

    public JournalRowsManager(
        IStringLocalizer<JournalRowsManager> localizer,
        IDateTimeOffsetProvider utcDateTimeProvider,
        IHttpContextAccessor httpContextAccessor,
        IJournalServiceLocator serviceLocator,
        IIdentitiesServiceLocator identityServiceLocator,
        JournalRowMapper mapper)
    {
        _localizer = localizer;
        _utcDateTimeProvider = utcDateTimeProvider;
        _httpContextAccessor = httpContextAccessor;
        _serviceLocator = serviceLocator;
        _identityServiceLocator = identityServiceLocator;
        _mapper = mapper;
    }

    /// <summary>
    /// Rows and their values are both filtered by the same createdOn cutoff, so the values line up
    /// with the returned rows.
    /// </summary>
    public Result<List<JournalRowResponse>> GetVersionRows(Guid versionId, DateTimeOffset? createdOn)
    {
        var version = _serviceLocator.JournalVersionRepository.Get(versionId);
        if (version == null)
        {
            return Result<List<JournalRowResponse>>.Response.NotFound(_localizer["Journal-Version with ID '{0}' was not found.", versionId]);
        }

        var columnModels = version.Columns.AsReadOnly();
        // With no cutoff given, it defaults to three months before now. AddMonths clamps the day,
        // so the 31st maps to the last day of a shorter month.
        if (createdOn == null) createdOn = _utcDateTimeProvider.GetNow().AddMonths(-3);
        var rowModels = _serviceLocator.JournalRowRepository.GetAll(versionId, createdOn.Value);
        var rowValueModels = _serviceLocator.JournalRowValueRepository.GetAll(versionId, createdOn.Value);
        Guid? lastInsertedRowId = null;
        // The last-version lookup is skipped when there are no values in range, so
        // lastInsertedRowId stays null.
        if (rowValueModels.Count > 0)
        {
            // must return true if current version is the last version
            var journalVersion = _serviceLocator.JournalVersionRepository.GetLastActiveVersionOfJournal(version.JournalId, _utcDateTimeProvider.GetNow());
            if (journalVersion is not null && journalVersion.Id!.Value.Equals(versionId))
            {
                // allow to edit last row added of request version
                lastInsertedRowId = _serviceLocator.JournalRowRepository.GetLastInsertedRow(versionId)?.Id;
            }
        }

        // Distinct creator IDs let all users be fetched in one batch, with one entry per user.
        var createdByIds = rowModels.Select(o => o.CreatedById).Distinct().ToList();
        var users = _identityServiceLocator.Users.GetUsers(createdByIds);
        var responses = _mapper.Map(rowModels, rowValueModels, columnModels, users, lastInsertedRowId);
        return Result<List<JournalRowResponse>>.Response.Ok(responses);
    }

    public Result<JournalRowResponse> GetRow(Guid rowId)
    {
        var row = _serviceLocator.JournalRowRepository.Get(rowId);
        if (row == null)
        {
            return Result<JournalRowResponse>.Response.NotFound(_localizer["Row with ID '{0}' was not found.", rowId]);
        }

        var version = _serviceLocator.JournalVersionRepository.Get(row.VersionId);
        // The null-forgiving operator assumes every stored row points to an existing version; a
        // missing version would throw NullReferenceException.
        var columnModels = version!.Columns.AsReadOnly();

        Guid? lastInsertedRowId = null;
        // Unlike GetVersionRows, this check runs whether or not the row has values.
        var journalVersion = _serviceLocator.JournalVersionRepository.GetLastActiveVersionOfJournal(version.JournalId, _utcDateTimeProvider.GetNow());
        if (journalVersion is not null && journalVersion.Id!.Value.Equals(row.VersionId))
        {
            // allow to edit last row added of request version
            lastInsertedRowId = _serviceLocator.JournalRowRepository.GetLastInsertedRow(row.VersionId)?.Id;
        }

        var users = _identityServiceLocator.Users.Get(row.CreatedById);
        var response = _mapper.Map(row, row.JournalRowValues.ToList(), columnModels, users, lastInsertedRowId); // already contains user name
        return Result<JournalRowResponse>.Response.Ok(response);
    }

    public Result<JournalRowResponse> AddRow(AddJournalRowApiRequest addRowRequest)
    {
        // Columns come from the journal's last active version at the current time, while the
        // version ID given to the mapper comes from the request.
        var version = _serviceLocator.JournalVersionRepository.GetLastActiveVersionOfJournal(addRowRequest.JournalId, _utcDateTimeProvider.GetNow());
        var row = _mapper.MapCreate(
            _serviceLocator.JournalRowRepository,
            _serviceLocator.JournalRowValueRepository,
            addRowRequest,
            addRowRequest.VersionId,
            version.Columns,
            _httpContextAccessor.GetUserIdAsGuid(),
            _utcDateTimeProvider.GetNow());
        // The row is persisted before the response is built, and the response reads the values
        // attached to the row object.
        _serviceLocator.JournalRowRepository.AddRow(row);
        var user = _identityServiceLocator.Users.Get(_httpContextAccessor.GetUserIdAsGuid());
        // No last-inserted row ID is passed here, so the mapper's default for that argument
        // applies.
        var response = _mapper.Map(row, row.JournalRowValues.ToList(), version.Columns, user); // already contains user name
        return Result<JournalRowResponse>.Response.Created(response);
    }

    /// <summary>
    /// Returns the newest row of a version, or Ok with null when the version has no rows.
    /// </summary>
    public Result<JournalRowResponse> GetLastInsertedRow(Guid versionId)
    {
        var version = _serviceLocator.JournalVersionRepository.Get(versionId);
        if (version == null)
        {
            return Result<JournalRowResponse>.Response.NotFound(_localizer["Journal-Version with ID '{0}' was not found.", versionId]);
        }

        var lastInsertRow = _serviceLocator.JournalRowRepository.GetLastInsertedRow(versionId);
        if (lastInsertRow is null)
        {
            return Result<JournalRowResponse>.Response.Ok(null); // journal does not have rows yet
        }

        var columnModels = version.Columns.AsReadOnly();
        var lastInsertRowValues = lastInsertRow.JournalRowValues.ToList();
        var user = _identityServiceLocator.Users.Get(lastInsertRow.CreatedById);
        var response = _mapper.Map(lastInsertRow, lastInsertRowValues, columnModels, user);
        return Result<JournalRowResponse>.Response.Ok(response);
    }

    public Result<EditedJournalRowResponse> EditRow(EditJournalRowApiRequest editRowRequest)
    {
        // Columns are taken from the journal's last active version at the current time, not from
        // the edited row's own version.
        var columns = _serviceLocator.JournalVersionRepository.GetLastActiveVersionOfJournal(editRowRequest.JournalId, _utcDateTimeProvider.GetNow()).Columns;
        var currentRow = _serviceLocator.JournalRowRepository.Get(editRowRequest.RowId);
        Guid? updatedBy = _httpContextAccessor.GetUserIdAsGuid();
        DateTimeOffset? updatedOn = _utcDateTimeProvider.GetNow();

        // MapEdit applies the request to the current row, receives the history repository, and
        // reports through editedRowValues which values actually changed.
        var resultRow = _mapper.MapEdit(
            currentRow,
            _serviceLocator.JournalRowValueHistoryRepository,
            editRowRequest,
            columns,
            updatedBy.Value,
            updatedOn.Value,
            out var editedRowValues);
        // The row is saved only if something changed; otherwise the update author and time are
        // cleared so the response shows no update.
        if (editedRowValues.Any())
        {
            resultRow = _serviceLocator.JournalRowRepository.EditRow(resultRow);
        }
        else
        {
            updatedBy = null;
            updatedOn = null;
        }

        // The editor's full name is only looked up when there were changes, since updatedBy is
        // null otherwise.
        string? updatedByFullName = editedRowValues.Any() ? _identityServiceLocator.Users.Get(updatedBy).FullName : null;
        var response = _mapper.Map(updatedBy, updatedByFullName, updatedOn, editedRowValues);
        return Result<EditedJournalRowResponse>.Response.Ok(response);
    }
}
