/*
 * Reads violations filtered by optional handled flag, version and earliest occurrence plus an id
 * set, or only by ids, or one by id, and saves edits to one or many.
 */
using Prirovan.DigitalLabJournal.Application.Database.Abstractions.Journals.Dbo;

namespace Prirovan.DigitalLabJournal.Application.Database.Abstractions.Journals.Repositories;

public interface IViolationRepository
{
    IReadOnlyList<IViolationDbObject> GetAll(bool? tookCareOf, Guid? versionId, DateTimeOffset? occurrenceAfter, IEnumerable<Guid> violationIds);
    IReadOnlyList<IViolationDbObject> GetAll(IEnumerable<Guid> violationIds);
    IViolationDbObject? Get(Guid violationId);
    void Edit(IViolationDbObject violation);
    void Edit(IEnumerable<IViolationDbObject> violations);
}
