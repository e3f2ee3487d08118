/*
 * Reads the cell values of a version's rows created after a time and creates a new value for an
 * optional row id.
 */
using Prirovan.DigitalLabJournal.Application.Database.Abstractions.Journals.Dbo;

namespace Prirovan.DigitalLabJournal.Application.Database.Abstractions.Journals.Repositories;

public interface IJournalRowValueRepository
{
    IReadOnlyList<IJournalRowValueDbObject> GetAll(Guid versionId, DateTimeOffset createdAfter);
    IJournalRowValueDbObject GetInstance(Guid? rowId);
}
