/*
 * Maps a value of a fetched journal row to the request shape by copying column name and value. A
 * null Value passes through unchanged; the ! operator only silences the nullability warning.
 */
using Prirovan.DigitalLabJournal.Application.JournalRows;
using Prirovan.DigitalLabJournal.Application.JournalRows.RowValueApi;

namespace Prirovan.DigitalLabJournal.Client.Infrastructure.JournalRowValues;

public sealed class RowValuesMapper
{
    public RowValueApiRequest Map(RowValue rowValue)
    {
        return new RowValueApiRequest
        {
            ColumnName = rowValue.ColumnName,
            Value = rowValue.Value!
        };
    }
}
