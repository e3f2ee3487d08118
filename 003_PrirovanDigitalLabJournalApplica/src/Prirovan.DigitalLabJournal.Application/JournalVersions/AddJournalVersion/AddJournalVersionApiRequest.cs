/*
 * Carries the input for adding a journal version: the target journal, scheduling settings, display
 * flags and the column definitions, which start empty.
 */
using Prirovan.DigitalLabJournal.Application.JournalVersions.ColumnApi;

namespace Prirovan.DigitalLabJournal.Application.JournalVersions.AddJournalVersion;

public sealed record AddJournalVersionApiRequest
{
    public Guid JournalId { get; set; }
    public string Description { get; set; }
    public DateTimeOffset? ValidFrom { get; set; }
    public string? ExecutionInterval { get; set; }
    public int? PreIntervalNotificationInDays { get; set; }
    public bool RedirectAfterAddRow { get; set; }
    /// <summary>
    /// Defaults to true when the caller omits it.
    /// </summary>
    public bool ShowLastInsertedRow { get; set; } = true;
    public List<ColumnApiRequest> Columns { get; set; } = [];
}
