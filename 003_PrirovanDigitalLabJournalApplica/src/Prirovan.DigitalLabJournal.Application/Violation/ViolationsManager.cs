/*
 * Serves violation reads and edits. Reads fetch violations from the journal repository, load the
 * versions, journals and updating users they reference, and hand all four to ViolationsMapper to
 * build responses. Edits load the stored violation, let the mapper change it in place, and save it
 * through the repository. They then re-read it through Get or GetAll, so the caller receives the
 * stored state with its aggregated data. The updater ID comes from the current HTTP user and the
 * timestamp from the injected provider.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Localization;
using Prirovan.DigitalLabJournal.Application.Common.Contracts.Infrastructure.DateAndTime;
using Prirovan.DigitalLabJournal.Application.Common.Extensions;
using Prirovan.DigitalLabJournal.Application.Common.Models;
using Prirovan.DigitalLabJournal.Application.Database.Abstractions.Identities;
using Prirovan.DigitalLabJournal.Application.Database.Abstractions.Journals;
using Prirovan.DigitalLabJournal.Application.Violation.EditViolation;
using Prirovan.DigitalLabJournal.Application.Violation.EditViolations;

namespace Prirovan.DigitalLabJournal.Application.Violation
{
    internal sealed class ViolationsManager
    {
        private readonly IStringLocalizer<ViolationsManager> _localizer;
        private readonly IJournalServiceLocator _journalServiceLocator;
        private readonly IIdentitiesServiceLocator _identityServiceLocator;
        private readonly IHttpContextAccessor _httpContextAccessor;
        private readonly IDateTimeOffsetProvider _utcDateTimeProvider;
        private readonly ViolationsMapper _mapper;
        
        public ViolationsManager(IStringLocalizer<ViolationsManager> localizer, IJournalServiceLocator journalServiceLocator,
            IIdentitiesServiceLocator identityServiceLocator, IHttpContextAccessor httpContextAccessor, 
            IDateTimeOffsetProvider utcDateTimeProvider, ViolationsMapper mapper)
        {
            _localizer = localizer;
            _journalServiceLocator = journalServiceLocator;
            _identityServiceLocator = identityServiceLocator;
            _httpContextAccessor = httpContextAccessor;
            _utcDateTimeProvider = utcDateTimeProvider;
            _mapper = mapper;
        }

        public Result<IEnumerable<ViolationResponse>> GetAll(bool? tookCareOf, Guid? versionId, DateTimeOffset? occurrenceAfter)
        {
            return GetAll(tookCareOf, versionId, occurrenceAfter, new List<Guid>());
        }

        /// <summary>
        /// Each lookup is built from the previous one: version IDs come from the violations, and
        /// journal IDs come from those versions, so these queries must run in this order. Distinct
        /// keeps each ID once, so a batch of violations sharing one version asks for that version
        /// only once.
        /// </summary>
        public Result<IEnumerable<ViolationResponse>> GetAll(bool? tookCareOf, Guid? versionId, DateTimeOffset? occurrenceAfter, IEnumerable<Guid> violationIds)
        {
            var violations = _journalServiceLocator.ViolationRepository
                .GetAll(tookCareOf, versionId, occurrenceAfter, violationIds);

            var versionIds = violations.Select(o => o.VersionId)
                .Distinct()
                .ToList();

            var versions = _journalServiceLocator.JournalVersionRepository
                .GetAll(versionIds);

            var journalIds = versions.Select(o => o.JournalId)
                .Distinct()
                .ToList();
            
            var journals = _journalServiceLocator.JournalRepository
                .GetAll(journalIds);

            // Only violations that have an updater contribute user IDs, so the .Value below never
            // reads a null.
            var userIds = violations
                .Where(o => o.UpdatedById != null)
                .Select(o => o.UpdatedById.Value)
                .Distinct()
                .ToList();

            var updaters = _identityServiceLocator.Users
                .GetUsers(userIds);
            
            var userResponse = _mapper.Map(violations, journals, versions, updaters);

            return Result<IEnumerable<ViolationResponse>>.Response.Ok(userResponse);
        }
        
        public Result<ViolationResponse> Get(Guid id)
        {
            var violation = _journalServiceLocator.ViolationRepository.Get(id);

            if (violation == null)
                return Result<ViolationResponse>.Response.NotFound(_localizer["Violation with ID '{0}' was not found", id]);

            // The version must be loaded before the journal because the journal ID is taken from
            // the version; UpdatedById may be null and is passed as is.
            var version = _journalServiceLocator.JournalVersionRepository.Get(violation.VersionId);
            var journal = _journalServiceLocator.JournalRepository.Get(version.JournalId);
            var updater = _identityServiceLocator.Users.Get(violation.UpdatedById);
            var response = _mapper.Map(violation, journal, version, updater);

            return Result<ViolationResponse>.Response.Ok(response);
        }
        
        public Result<ViolationResponse> DeleteReason(Guid violationId)
        {
            var violation = _journalServiceLocator.ViolationRepository.Get(violationId);

            if (violation == null)
                return Result<ViolationResponse>.Response.NotFound(_localizer["Violation with ID '{0}' was not found", violationId]);

            // Only a violation marked taken care of has a reason to remove; an open one yields a
            // Gone result and nothing is written.
            if (!violation.TookCareOfThis)
                return Result<ViolationResponse>.Response.Gone(_localizer["Violation with ID '{0}' is already taken care of", violationId]);
                
            var violationForEdit = _mapper.MapDeleteReason(violation);
            _journalServiceLocator.ViolationRepository.Edit(violationForEdit);

            // Re-reading returns the saved state with journal, version and updater data; after the
            // reset UpdatedById is null, so the updater name comes back null.
            return Get(violationId);
        }
        
        public Result<ViolationResponse> EditReasonAction(EditViolationReasonActionApiRequest apiRequest)
        {
            var violation = _journalServiceLocator.ViolationRepository.Get(apiRequest.ViolationId);
            
            // The same user ID and timestamp stamp the edit, and the mapper also marks the
            // violation taken care of.
            var userId = _httpContextAccessor.GetUserIdAsGuid();
            var utcNow = _utcDateTimeProvider.GetNow();
            
            var violationForEdit = _mapper.MapEditReasonAction(violation, apiRequest.ReasonAction, userId, utcNow);
            _journalServiceLocator.ViolationRepository.Edit(violationForEdit);

            return Get(apiRequest.ViolationId);
        }
        
        /// <summary>
        /// Every fetched violation gets the same reason or action, user ID and timestamp, and all
        /// of them are saved in one Edit call.
        /// </summary>
        public Result<IEnumerable<ViolationResponse>> EditReasonAction(EditViolationsReasonActionApiRequest apiRequest)
        {
            var violations = _journalServiceLocator.ViolationRepository.GetAll(apiRequest.ViolationIds);
            
            var userId = _httpContextAccessor.GetUserIdAsGuid();
            var utcNow = _utcDateTimeProvider.GetNow();
            
            var violationsForEdit = _mapper.MapEditReasonActions(violations, apiRequest.ReasonAction, userId, utcNow);
            _journalServiceLocator.ViolationRepository.Edit(violationsForEdit);

            // The result is re-read with no filters other than the requested IDs, so each edited
            // violation comes back whatever its state or version.
            return GetAll(default, default, default, apiRequest.ViolationIds);
        }
    }
}
