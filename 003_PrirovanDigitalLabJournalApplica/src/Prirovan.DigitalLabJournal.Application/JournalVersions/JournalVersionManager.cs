/*
 * Handles the use cases for journal versions: listing, fetching, preparing, adding, releasing,
 * editing and deleting them. Each method reads and writes through the repositories on the journal
 * service locator. Most methods first check that the journal exists and is not locked. Failures
 * are returned as Result responses such as NotFound, Gone, BadRequest or Locked, except
 * GetPreparedAddJournalVersionRequest, which throws instead. The users who released versions are
 * loaded from the identities locator and passed to the mapper together with the version records.
 * The time provider supplies the current moment for release stamps and validity checks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Localization;
using Microsoft.Extensions.Logging;
using Prirovan.DigitalLabJournal.Application.Common.Contracts.Infrastructure.DateAndTime;
using Prirovan.DigitalLabJournal.Application.Common.Contracts.Infrastructure.Identity;
using Prirovan.DigitalLabJournal.Application.Common.Extensions;
using Prirovan.DigitalLabJournal.Application.Common.Models;
using Prirovan.DigitalLabJournal.Application.Database;
using Prirovan.DigitalLabJournal.Application.Database.Abstractions.Identities;
using Prirovan.DigitalLabJournal.Application.Database.Abstractions.Identities.Dbo;
using Prirovan.DigitalLabJournal.Application.Database.Abstractions.Journals;
using Prirovan.DigitalLabJournal.Application.Database.Abstractions.Journals.Dbo;
using Prirovan.DigitalLabJournal.Application.Exceptions;
using Prirovan.DigitalLabJournal.Application.JournalVersions.AddJournalVersion;
using Prirovan.DigitalLabJournal.Application.JournalVersions.EditJournalVersion;
using static Prirovan.DigitalLabJournal.Application.Common.Models.Result<
    Prirovan.DigitalLabJournal.Application.JournalVersions.JournalVersionResponse>.
    Response;

namespace Prirovan.DigitalLabJournal.Application.JournalVersions;


internal sealed class JournalVersionManager
{
    private readonly IStringLocalizer<JournalVersionManager> _localizer;
    /// <summary>
    /// GetNow() gives the current moment; callers take .Date when only the day should count.
    /// </summary>
    private readonly IDateTimeOffsetProvider _utcDateTimeProvider;
    private readonly IJournalServiceLocator _serviceLocator;
    private readonly IIdentitiesServiceLocator _identityServiceLocator;
    private readonly JournalVersionMapper _mapper;
    /// <summary>
    /// Used only by Release, to find the acting user's ID.
    /// </summary>
    private readonly IHttpContextAccessor _httpContextAccessor;


    public JournalVersionManager(IStringLocalizer<JournalVersionManager> localizer,
        IDateTimeOffsetProvider utcDateTimeProvider,
        IJournalServiceLocator serviceLocator,
        IIdentitiesServiceLocator identityServiceLocator,
        JournalVersionMapper mapper,
        IHttpContextAccessor httpContextAccessor)
    {
        _localizer = localizer;
        _utcDateTimeProvider = utcDateTimeProvider;
        _serviceLocator = serviceLocator;
        _identityServiceLocator = identityServiceLocator;
        _mapper = mapper;
        _httpContextAccessor = httpContextAccessor;
    }

    public Result<IEnumerable<JournalVersionResponse>> GetAllVersions(Guid journalId)
    {
        var versions = _serviceLocator.JournalVersionRepository.GetAll(journalId);

        // Distinct non-null releaser IDs are collected so all releasers load in one batch;
        // unreleased versions add none.
        var releasedByIds = versions.Where(li => li.ReleasedById != null).Select(o => o.ReleasedById!.Value).Distinct().ToList();

        var releaseByUsers = _identityServiceLocator.Users.GetUsers(releasedByIds);

        var responseList = _mapper.Map(versions, releaseByUsers);

        // Only the version with the highest VersionIndex gets the editable and deletable flags set
        // here; all others keep whatever the mapper gave them. With no versions, MaxBy returns
        // null and this step is skipped.
        var lastVersion = responseList.MaxBy(o => o.VersionIndex);

        if (lastVersion is not null)
        {
            // A version that already has journal rows recorded against it is made neither editable
            // nor deletable.
            var isVersionUsed = _serviceLocator.JournalRowRepository.CheckVersionHasRow(lastVersion.Id);

            if (lastVersion.ReleasedOn is not null)
            {
                // Editable needs a released version whose ValidFrom is today or later and which
                // has no rows. For example, ValidFrom tomorrow and no rows gives true, while
                // ValidFrom yesterday leaves the flag as mapped. An unreleased last version is
                // never touched here.
                if (lastVersion.ValidFrom >= _utcDateTimeProvider.GetNow().Date)
                {
                    lastVersion.EditableVersion = !isVersionUsed;
                }
            }

            // Deletability ignores release state: any last version without rows is marked
            // deletable.
            lastVersion.DelitableVersion = !isVersionUsed;
        }

        return Result<IEnumerable<JournalVersionResponse>>.Response.Ok(responseList);
    }

    public Result<JournalVersionResponse> GetVersion(Guid versionId)
    {
        var version = _serviceLocator.JournalVersionRepository.Get(versionId);

        if (version is null)
        {
            return NotFound(_localizer["Journal-Version with ID '{0}' was not found.", versionId], false);
        }

        // Stays null for an unreleased version, and the mapper receives null for the releaser.
        IUserDbObjecct? releasedByUser = null;

        if (version.ReleasedById.HasValue)
        {
            releasedByUser = _identityServiceLocator.Users.Get(version.ReleasedById.Value);
        }

        var response = _mapper.Map(version, releasedByUser);

        return Ok(response);
    }

    public Result<JournalVersionResponse> GetLatestActiveVersion(Guid journalId)
    {
        var journalDbObject = _serviceLocator.JournalRepository.Get(journalId);

        if (journalDbObject is null)
        {
            return NotFound(_localizer["Journal with ID '{0}' was not found.", journalId], false);
        }

        if (journalDbObject.IsLocked)
        {
            return Gone(_localizer["Journal '{0}' (QM-Code: '{1}', ID: '{2}') is locked.", journalDbObject.Name, journalDbObject.QMCode, journalId], false);
        }

        // The full current timestamp is passed here, not only the date, so the lookup depends on
        // the time of day.
        var lastActiveVersion = _serviceLocator.JournalVersionRepository.GetLastActiveVersionOfJournal(journalId, _utcDateTimeProvider.GetNow());

        if (lastActiveVersion is null)
        {
            return NotFound(_localizer["There is no active version for journal '{0}'", journalId], false);
        }

        // The full version record is read again by the ID of the active version found above, and
        // is then mapped with its releaser.
        var versionDbObject = _serviceLocator.JournalVersionRepository.Get(lastActiveVersion.Id!.Value);

        IUserDbObjecct? releasedByUser = null;

        if (versionDbObject.ReleasedById.HasValue)
        {
            releasedByUser = _identityServiceLocator.Users.Get(versionDbObject.ReleasedById.Value);
        }

        var response = _mapper.Map(versionDbObject, releasedByUser);

        return Ok(response);
    }

    /// <summary>
    /// Unlike the other methods, failed preconditions here throw exceptions instead of returning a
    /// Result.
    /// </summary>
    public Result<AddJournalVersionApiRequest> GetPreparedAddJournalVersionRequest(Guid journalId)
    {
        var journalDbObject = _serviceLocator.JournalRepository.Get(journalId);

        if (journalDbObject is null)
        {
            throw new NotFoundException(_localizer["Journal with ID '{0}' was not found.", journalId]);
        }

        if (journalDbObject.IsLocked)
        {
            throw new JournalLockedException(_localizer["Journal '{0}' (QM-Code: '{1}', ID: '{2}') is locked.",
                journalDbObject.Name, journalDbObject.QMCode, journalId]);
        }

        var latestVersion = _serviceLocator.JournalVersionRepository.GetLatestVersion(journalId);

        // A new version can only be prepared once the latest one is released; an unreleased latest
        // version stops this with VersionOnReleasedException.
        if (latestVersion is not null)
        {
            if (latestVersion.ReleasedOn is null)
            {
                throw new VersionOnReleasedException(_localizer["Journal '{0}' (QM-Code: '{1}', ID: '{2}') has onreleased version.",
                    journalDbObject.Name, journalDbObject.QMCode, journalId]);
            }
        }

        IDataTypeDbObject? strDataType = null;

        // The string data type is loaded only when the journal has no version yet. Otherwise null
        // is passed, and the mapper builds the request from the latest version.
        if (latestVersion is null)
        {
            strDataType = _serviceLocator.DataTypeRepository.GetStringDataType();
        }

        var request = _mapper.Map(latestVersion, journalId, strDataType);

        return Result<AddJournalVersionApiRequest>.Response.Ok(request);
    }

    public Result<JournalVersionResponse> Add(AddJournalVersionApiRequest addJournalVersionRequest)
    {
        // The new version gets the next index: if the latest index is 3, it is stored with 4.
        var resIndex = _serviceLocator.JournalVersionRepository.GetLatestVersionIndex(addJournalVersionRequest.JournalId);

        var versionDbObj = _mapper.MapCreate(_serviceLocator.JournalVersionRepository,
            _serviceLocator.JournalColumnRepository, _serviceLocator.ExpectedValueRangeRepository, addJournalVersionRequest, resIndex + 1);

        var addedVersionDbObj = _serviceLocator.JournalVersionRepository.Add(versionDbObj);

        // A version that was just added has no releaser, so null is mapped as the user.
        var versionResponse = _mapper.Map(addedVersionDbObj, (IUserDbObjecct?)null);

        return Created(versionResponse);
    }

    public Result<JournalVersionResponse> Release(Guid journalId, Guid versionId)
    {
        var journalDbObject = _serviceLocator.JournalRepository.Get(journalId);

        if (journalDbObject is null)
        {
            return NotFound(_localizer["Journal with ID '{0}' was not found.", journalId], false);
        }

        if (journalDbObject.IsLocked)
        {
            return Gone(_localizer["Journal '{0}' (QM-Code: '{1}', ID: '{2}') is locked.", journalDbObject.Name, journalDbObject.QMCode, journalId], false);
        }

        // The lookup is scoped to the journal, so a version ID that belongs to another journal
        // yields NotFound.
        var versionDbObject = _serviceLocator.JournalVersionRepository.GetVersion(journalId, versionId);

        if (versionDbObject is null)
        {
            return NotFound(_localizer["Journal with ID '{0}' does not have version with ID '{1}'.", journalId, versionId], false);
        }

        // A version can be released only once; the description part of the message is left empty
        // when the version has none.
        if (versionDbObject.ReleasedOn is not null)
        {
            var description = versionDbObject.Description is not null ? _localizer["and Description '{0}'", versionDbObject.Description] : string.Empty;

            var message = _localizer["Version with ID '{0}' and Version Index '{1}' '{2}' has already been released.", versionId, versionDbObject.VersionIndex, description];

            return BadRequest(message, false);
        }

        // maxValidFrom is null when there is nothing to compare with, and then the date check
        // below is skipped.
        var maxValidFrom = _serviceLocator.JournalVersionRepository.GetMaxValidFrom(journalId, versionId);

        // The && binds tighter than the ||. Suppose maxValidFrom is day 10: ValidFrom on day 10 is
        // rejected and day 11 passes. A null ValidFrom makes the first comparison false, so
        // today's date must then be after day 10.
        if (maxValidFrom is not null)
        {
            // Check if the new Valid From date the is greater than the lastest valid from of the other release versions.
            if (versionDbObject.ValidFrom <= maxValidFrom || versionDbObject.ValidFrom is null && _utcDateTimeProvider.GetNow().Date <= maxValidFrom)
            {
                return BadRequest(_localizer["Valid From should be after than '{0}'", maxValidFrom.Value.Date.ToShortDateString()], false);
            }
        }

        // The release stamp keeps the full timestamp, not only the date.
        var releasedOn = _utcDateTimeProvider.GetNow();

        var userId = _httpContextAccessor.GetUserIdAsGuid();

        // The mapper puts the release time and the acting user onto the version before the
        // repository stores the release.
        var versionDbObj = _mapper.MapRelease(versionDbObject, releasedOn, userId);

        _serviceLocator.JournalVersionRepository.ReleaseVersion(versionDbObj);

        // The version is read again through GetVersion, so the response shows the stored state
        // together with the releaser user.
        return GetVersion(versionId);
    }

    public Result<JournalVersionResponse> Edit(EditJournalVersionApiRequest updateJournalVersionRequest)
    {
        // Only the existence of the version within the journal is checked before mapping.
        var journalVersion = _serviceLocator.JournalVersionRepository.GetVersion(updateJournalVersionRequest.JournalId, updateJournalVersionRequest.VersionId);

        if (journalVersion is null)
        {
            return NotFound(_localizer["Journal with ID '{0}' does not have version with ID '{1}'.", updateJournalVersionRequest.JournalId, updateJournalVersionRequest.VersionId], false);
        }

        // As in MapCreate, the column and expected-value-range repositories are handed to the
        // mapper along with the request.
        var versionDbObj = _mapper.MapEdit(journalVersion, _serviceLocator.JournalColumnRepository, _serviceLocator.ExpectedValueRangeRepository, updateJournalVersionRequest);

        var updatedVersionDbObj = _serviceLocator.JournalVersionRepository.Edit(versionDbObj);

        // The response is mapped without a releaser user.
        var versionResponse = _mapper.Map(updatedVersionDbObj, (IUserDbObjecct?)null);

        return Ok(versionResponse);
    }

    /// <summary>
    /// Checks run in a fixed order: the journal exists, the journal is not locked, the version
    /// belongs to the journal, and the version has no rows. Only after all four does the delete
    /// happen.
    /// </summary>
    public Result<bool> DeleteVersion(Guid journalId, Guid versionId)
    {
        var journalDbObject = _serviceLocator.JournalRepository.Get(journalId);

        if (journalDbObject is null)
        {
            return Result<bool>.Response.NotFound(_localizer["Journal with ID '{0}' was not found.", journalId], false);
        }

        if (journalDbObject.IsLocked)
        {
            return Result<bool>.Response.Gone(_localizer["Journal '{0}' (QM-Code: '{1}', ID: '{2}') is locked.", journalDbObject.Name, journalDbObject.QMCode, journalId], false);
        }

        var versionDbObject = _serviceLocator.JournalVersionRepository.GetVersion(journalId, versionId);

        if (versionDbObject is null)
        {
            return Result<bool>.Response.NotFound(_localizer["Journal with ID '{0}' does not have version with ID '{1}'.", journalId, versionId], false);
        }

        // A version with recorded rows is refused with Locked instead of being deleted.
        if (_serviceLocator.JournalRowRepository.CheckVersionHasRow(versionDbObject.Id!.Value))
        {
            return Result<bool>.Response.Locked(_localizer["Version with ID '{0}' and description '{1}' has row.", versionId, versionDbObject.Description ?? string.Empty], false);
        }

        _serviceLocator.JournalVersionRepository.DeleteVersion(versionDbObject);

        // A successful delete returns NoContent, carrying true as its value.
        return Result<bool>.Response.NoContent(true);
    }
}
