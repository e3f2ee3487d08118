/*
 * Reads the values of one version's rows created at or after a given time, and creates new,
 * unsaved values.
 */
using Prirovan.DigitalLabJournal.Application.Database.Abstractions.Journals.Dbo;
using Prirovan.DigitalLabJournal.Application.Database.Abstractions.Journals.Repositories;
using Prirovan.DigitalLabJournal.Application.Temporary.Entities;

namespace Prirovan.DigitalLabJournal.Server.Persistence.Repositories;

internal sealed class JournalRowValueRepository(ApplicationDbContext db) : IJournalRowValueRepository
{
    /// <summary>
    /// A value is kept only when its row has this version and a CreatedOn at or after createdAfter;
    /// no order is applied.
    /// </summary>
    public IReadOnlyList<IJournalRowValueDbObject> GetAll(Guid versionId, DateTimeOffset createdAfter) =>
        db.Set<JournalRowValue>()
            .Where(value => db.Set<JournalRow>().Any(r => r.Id == value.RowId && r.VersionId == versionId && r.CreatedOn >= createdAfter))
            .ToList();

    /// <summary>
    /// Without a row id, RowId is Guid.Empty until the caller sets it.
    /// </summary>
    public IJournalRowValueDbObject GetInstance(Guid? rowId) => new JournalRowValue { Id = Guid.NewGuid(), RowId = rowId ?? Guid.Empty };
}
