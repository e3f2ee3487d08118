/*
 * Represents one journal row of a version with its creator, creation time and cell values. The
 * interface view of JournalRowValues is a copy made on first access. Values added through it reach
 * the mapped list only after SyncJournalRowValues, which replaces the list's contents.
 * SyncJournalRowValues does nothing if the copy was never made, and its cast throws on items that
 * are not JournalRowValue.
 */
using Prirovan.DigitalLabJournal.Application.Database.Abstractions.Journals.Dbo;

namespace Prirovan.DigitalLabJournal.Application.Temporary.Entities;

public class JournalRow : IJournalRowDbObject
{
    private List<IJournalRowValueDbObject>? _journalRowValues;

    public Guid Id { get; set; }
    public Guid VersionId { get; set; }
    public Guid CreatedById { get; set; }
    public DateTimeOffset CreatedOn { get; set; }
    public List<JournalRowValue> JournalRowValues { get; set; } = [];

    Guid? IJournalRowDbObject.Id => Id;
    ICollection<IJournalRowValueDbObject> IJournalRowDbObject.JournalRowValues => _journalRowValues ??= [.. JournalRowValues];

    /// <summary>Copies the values added through <see cref="IJournalRowDbObject.JournalRowValues"/> into the mapped <see cref="JournalRowValues"/>.</summary>
    public void SyncJournalRowValues()
    {
        if (_journalRowValues is null)
        {
            return;
        }

        var values = _journalRowValues.Cast<JournalRowValue>().ToList();
        JournalRowValues.Clear();
        JournalRowValues.AddRange(values);
    }
}
