/*
 * Represents one version of a journal with its interval, start, notification days, display
 * options, release data and columns. Through IJournalVersionDbObject, Columns is a copy made on
 * first access. SyncColumns writes that copy back into the mapped list and does nothing before
 * that first access.
 */
using Prirovan.DigitalLabJournal.Application.Database.Abstractions.Journals.Dbo;

namespace Prirovan.DigitalLabJournal.Application.Temporary.Entities;

public class JournalVersion : IJournalVersionDbObject
{
    private List<IJournalColumnDbObject>? _columns;

    public Guid Id { get; set; }
    public Guid JournalId { get; set; }
    public int VersionIndex { get; set; }
    public string? Description { get; set; }
    public string? ExecutionInterval { get; set; }
    public DateTimeOffset? ValidFrom { get; set; }
    public int? PreIntervalNotificationInDays { get; set; }
    public bool RedirectAfterAddRow { get; set; }
    public bool ShowLastInsertedRow { get; set; }
    public Guid? ReleasedById { get; set; }
    public DateTimeOffset? ReleasedOn { get; set; }
    public List<JournalColumn> Columns { get; set; } = [];

    Guid? IJournalVersionDbObject.Id => Id;
    List<IJournalColumnDbObject> IJournalVersionDbObject.Columns => _columns ??= [.. Columns];

    /// <summary>Copies the columns changed through <see cref="IJournalVersionDbObject.Columns"/> into the mapped <see cref="Columns"/>.</summary>
    public void SyncColumns()
    {
        if (_columns is null)
        {
            return;
        }

        // The cast throws if an item that is not a JournalColumn was added through the interface.
        var columns = _columns.Cast<JournalColumn>().ToList();
        Columns.Clear();
        Columns.AddRange(columns);
    }
}
