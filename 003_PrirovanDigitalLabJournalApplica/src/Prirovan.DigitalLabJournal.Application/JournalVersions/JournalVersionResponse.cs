/*
 * Read model for one journal version: its settings, release stamp, sorted columns and the
 * releaser's display name, with a zero-padded version label.
 */
using Prirovan.DigitalLabJournal.Application.JournalVersions.ColumnApi;

namespace Prirovan.DigitalLabJournal.Application.JournalVersions;

public sealed class JournalVersionResponse
{
    public Guid Id { get; set; }
    public int VersionIndex { get; set; }
    /// <summary>
    /// Pads to at least two digits: 3 becomes "03", while 12 and 123 stay as they are.
    /// </summary>
    public string VersionIndexString => VersionIndex.ToString().PadLeft(2, '0');
    public string? Description { get; set; }
    public string? ExecutionInterval { get; set; }
    public DateTimeOffset? ValidFrom { get; set; }
    public int? PreIntervalNotificationInDays { get; set; }
    public bool RedirectAfterAddRow { get; set; }
    public bool ShowLastInsertedRow { get; set; }
    public DateTimeOffset? ReleasedOn { get; set; }
    public Guid? ReleasedById { get; set; }
    /// <summary>
    /// JournalVersionMapper.Map leaves this flag and DelitableVersion false.
    /// </summary>
    public bool EditableVersion { get; set; }
    public bool DelitableVersion { get; set; }

    public List<JournalColumnResponse> Columns { get; set; } = new();

    public Aggregated AggregatedData { get; } = new();

    public sealed class Aggregated
    {
        public string? ReleasedByName { get; set; }
    }
}
