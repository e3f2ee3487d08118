/*
 * Carries one journal row for API output: its id, creation data, per-column values, an editable
 * flag and the creator's name. AsDictionary flattens all of this into one keyed map.
 */
using System.Text.Json.Serialization;

namespace Prirovan.DigitalLabJournal.Application.JournalRows;

public sealed record JournalRowResponse
{
    public Guid Id { get; set; }

    public DateTimeOffset CreatedOn { get; set; }

    public Guid CreatedById { get; set; }

    public IEnumerable<RowValue> Values { get; set; } = new List<RowValue>();

    public bool Editable { get; set; }

    /// <summary>
    /// Column names become keys first, so a column named like a fixed key is overwritten. Duplicate
    /// column names in Values make ToDictionary throw.
    /// </summary>
    public Dictionary<string, object?> AsDictionary()
    {
        var dictionary = Values.ToDictionary(elem => elem.ColumnName, elem => elem.Value);

        dictionary["Id"] = Id;
        dictionary["Editable"] = Editable;
        dictionary[nameof(CreatedOn)] = CreatedOn;
        dictionary[nameof(CreatedById)] = CreatedById;
        dictionary["CreatedByName"] = AggregatedData.CreatedByName;

        return dictionary;
    }

    /// <summary>
    /// JsonInclude lets System.Text.Json fill this property despite its private setter.
    /// </summary>
    [JsonInclude]
    public Aggregated AggregatedData { get; private set; } = new Aggregated();
    
    public sealed class Aggregated
    {
        public string? CreatedByName { get; set; }
    }
}
