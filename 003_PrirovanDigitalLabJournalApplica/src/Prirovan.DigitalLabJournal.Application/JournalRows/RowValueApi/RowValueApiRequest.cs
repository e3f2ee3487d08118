namespace Prirovan.DigitalLabJournal.Application.JournalRows.RowValueApi;

/// <summary>
/// Represents a json request holding the value of a column in a row.
/// </summary>
public sealed record RowValueApiRequest
{
    /// <summary>
    /// Name of the column.
    /// </summary>
    public string ColumnName { get; set; }

    /// <summary>
    /// Value of the column.
    /// </summary>
    public object Value { get; set; }
}
