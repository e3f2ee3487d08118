/*
 * Builds violation responses from database objects and applies the field changes for editing or
 * clearing a violation's reason or action. The list Map joins each violation to its version, that
 * version to its journal, and the optional updater, then delegates to the single Map. The edit
 * methods change the passed object in place and return that same instance for saving.
 */
using Prirovan.DigitalLabJournal.Application.Database.Abstractions.Identities.Dbo;
using Prirovan.DigitalLabJournal.Application.Database.Abstractions.Journals.Dbo;

namespace Prirovan.DigitalLabJournal.Application.Violation;

public sealed class ViolationsMapper
{
    public List<ViolationResponse> Map(IReadOnlyList<IViolationDbObject> violations, IReadOnlyList<IJournalDbObject> journals, IReadOnlyList<IJournalVersionDbObject> versions, IReadOnlyList<IUserDbObjecct> updaters)
    {
        // The output is sorted newest Occurrence first.
        return violations.Select(o =>
        {
            // Without an updater ID, or without a matching user, the updater is null and
            // UpdatedByName stays null.
            var updater = o.UpdatedById.HasValue
                ? updaters.FirstOrDefault(u => u.Id.Equals(o.UpdatedById))
                : null;

            // First throws if the version or journal is missing from the lists, so callers must
            // pass every referenced version and journal.
            var currentVersion = versions.First(v => v.Id.Equals(o.VersionId));
            var journal = journals.First(j => j.Id.Equals(currentVersion.JournalId));

            return Map(o, journal, currentVersion, updater);
        }).OrderByDescending(o => o.Occurrence).ToList();
    }
    
    public ViolationResponse Map(IViolationDbObject violation, IJournalDbObject journal, IJournalVersionDbObject version, IUserDbObjecct? updater)
    {
        // AggregatedData uses a nested initializer without new, so it fills the instance that
        // ViolationResponse already holds.
        return new ViolationResponse
        {
            Id = violation.Id.Value,
            VersionId = violation.VersionId,
            Occurrence = violation.Occurrence,
            Description = violation.Description,
            TookCareOfThis = violation.TookCareOfThis,
            ReasonAction = violation.ReasonAction,
            UpdatedById = violation.UpdatedById,
            UpdatedOn = violation.UpdatedOn,
            AggregatedData =
            {
                JournalId = journal.Id.Value,
                JournalQMCode = journal.QMCode,
                VersionIndex = version.VersionIndex,
                UpdatedByName = updater?.FullName
            }
        };
    }
    
    public IViolationDbObject MapDeleteReason(IViolationDbObject violation)
    {
        violation.TookCareOfThis = false;
        violation.ReasonAction = null;
        violation.UpdatedById = null;
        violation.UpdatedOn = null;

        return violation;
    }
    
    public List<IViolationDbObject> MapEditReasonActions(
        IEnumerable<IViolationDbObject> violations, string reasonAction, Guid updaterId, DateTimeOffset updatedOn)
    {
        return violations
            .Select(o => MapEditReasonAction(o, reasonAction, updaterId, updatedOn))
            .ToList();
    }
    
    public IViolationDbObject MapEditReasonAction(IViolationDbObject violation, string reasonAction, Guid updaterId, DateTimeOffset updatedOn)
    {
        violation.TookCareOfThis = true;
        violation.UpdatedById = updaterId;
        violation.UpdatedOn = updatedOn;
        violation.ReasonAction = reasonAction;
        
        return violation;
    }
}
