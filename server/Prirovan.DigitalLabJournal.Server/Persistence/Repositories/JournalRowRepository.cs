/*
 * Reads and adds journal rows with their row values, and tells which journals or versions already
 * hold rows. A row belongs to a version and reaches its journal only through JournalVersion.
 */
using Microsoft.EntityFrameworkCore;
using Prirovan.DigitalLabJournal.Application.Database.Abstractions.Journals.Dbo;
using Prirovan.DigitalLabJournal.Application.Database.Abstractions.Journals.Repositories;
using Prirovan.DigitalLabJournal.Application.Temporary.Entities;

namespace Prirovan.DigitalLabJournal.Server.Persistence.Repositories;

internal sealed class JournalRowRepository(ApplicationDbContext db) : IJournalRowRepository
{
    private IQueryable<JournalRow> Rows => db.Set<JournalRow>().Include(r => r.JournalRowValues);

    /// <summary>
    /// Joins each row to its version and keeps that version's journal id, so a journal with rows in
    /// any of its versions is listed, and each journal id appears only once.
    /// </summary>
    public IEnumerable<Guid> CheckWhichJournalHasRow(List<Guid> journalIds) =>
        db.Set<JournalRow>()
            .Join(db.Set<JournalVersion>(), r => r.VersionId, v => v.Id, (_, v) => v.JournalId)
            .Where(journalId => journalIds.Contains(journalId))
            .Distinct()
            .ToList();

    public bool CheckJournalHasRow(Guid journalId) => CheckWhichJournalHasRow([journalId]).Any();

    public bool CheckVersionHasRow(Guid versionId) => db.Set<JournalRow>().Any(r => r.VersionId == versionId);

    /// <summary>
    /// Rows with CreatedOn equal to createdAfter are included, and the newest row comes first.
    /// </summary>
    public IReadOnlyList<IJournalRowDbObject> GetAll(Guid versionId, DateTimeOffset createdAfter) =>
        Rows.Where(r => r.VersionId == versionId && r.CreatedOn >= createdAfter).OrderByDescending(r => r.CreatedOn).ToList();

    /// <summary>
    /// Null when the version has no rows.
    /// </summary>
    public IJournalRowDbObject? GetLastInsertedRow(Guid versionId) =>
        Rows.Where(r => r.VersionId == versionId).OrderByDescending(r => r.CreatedOn).FirstOrDefault();

    public IJournalRowDbObject? Get(Guid rowId) => Rows.FirstOrDefault(r => r.Id == rowId);

    public IJournalRowDbObject GetInstance() => new JournalRow { Id = Guid.NewGuid() };

    public IJournalRowDbObject AddRow(IJournalRowDbObject row)
    {
        var entity = (JournalRow)row;
        // The sync runs before Add, so the row is tracked and saved in its synced state.
        entity.SyncJournalRowValues();
        db.Add(entity);
        db.SaveChanges();
        return entity;
    }

    public IJournalRowDbObject EditRow(IJournalRowDbObject row)
    {
        // Only commits pending changes in the context; the row is not reloaded, so the caller gets
        // its own object back.
        db.SaveChanges();
        return row;
    }
}
