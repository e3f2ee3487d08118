/*
 * Reads a version's rows created after a time, the last inserted row or one row by id, and adds or
 * edits rows. Checks report which of given journals have rows, or whether one journal or version
 * has any.
 */
using Prirovan.DigitalLabJournal.Application.Database.Abstractions.Journals.Dbo;

namespace Prirovan.DigitalLabJournal.Application.Database.Abstractions.Journals.Repositories;

public interface IJournalRowRepository
{
    IEnumerable<Guid> CheckWhichJournalHasRow(List<Guid> journalIds);
    bool CheckJournalHasRow(Guid journalId);
    bool CheckVersionHasRow(Guid versionId);
    IReadOnlyList<IJournalRowDbObject> GetAll(Guid versionId, DateTimeOffset createdAfter);
    IJournalRowDbObject? GetLastInsertedRow(Guid versionId);
    IJournalRowDbObject? Get(Guid rowId);
    IJournalRowDbObject GetInstance();
    IJournalRowDbObject AddRow(IJournalRowDbObject row);
    IJournalRowDbObject EditRow(IJournalRowDbObject row);
}
