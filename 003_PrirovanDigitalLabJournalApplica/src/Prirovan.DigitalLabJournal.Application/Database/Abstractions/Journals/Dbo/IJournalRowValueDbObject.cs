/*
 * Cell of one row and column whose value is read and written as an object for a given primitive
 * data type; one method also takes a history record and a new value and returns a flag.
 */
using Prirovan.DigitalLabJournal.CrossCutting.Enums;

namespace Prirovan.DigitalLabJournal.Application.Database.Abstractions.Journals.Dbo;

public interface IJournalRowValueDbObject
{
    Guid RowId { get; }
    Guid ColumnId { get; set; }
    object? GetValue(PrimitiveDataType primitiveDataType);
    void SetValue(object? value, PrimitiveDataType primitiveDataType);
    bool SetValueHistoryIfValueChanged(IJournalRowValueHistoryDbObject history, object? newValue, PrimitiveDataType primitiveDataType);
}
