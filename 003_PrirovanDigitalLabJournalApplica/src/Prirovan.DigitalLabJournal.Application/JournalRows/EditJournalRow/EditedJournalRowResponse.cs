/*
 * Carries the outcome of a row edit: the edit time, the editor id, the row values and a nested
 * object with the editor's name. JsonInclude lets System.Text.Json set AggregatedData through its
 * private setter.
 */
using System.Text.Json.Serialization;

namespace Prirovan.DigitalLabJournal.Application.JournalRows.EditJournalRow;

/// <summary>
/// Response of editing journal row.
/// </summary>
public class EditedJournalRowResponse
{
    public DateTimeOffset? EditOn { get; set; }

    public Guid? EditById { get; set; }

    public IEnumerable<RowValue> Values { get; set; } = new List<RowValue>();

    [JsonInclude]
    public Aggregated AggregatedData { get; private set; } = new Aggregated();

    public sealed class Aggregated
    {
        public string EditByName { get; set; }
    }
}
