/*
 * Stores one journal cell in a typed field chosen by the primitive data type and records changes.
 * SetValue writes at most one typed field and clears the others; GetValue reads the field for that
 * type. SetValueHistoryIfValueChanged compares the values before and after SetValue. Only on a
 * difference does it store the old value as text on the given history entry and append that entry.
 */
using System.Globalization;
using Prirovan.DigitalLabJournal.Application.Database.Abstractions.Journals.Dbo;
using Prirovan.DigitalLabJournal.CrossCutting.Enums;
using Prirovan.DigitalLabJournal.CrossCutting.Helpers;

namespace Prirovan.DigitalLabJournal.Application.Temporary.Entities;

public class JournalRowValue : IJournalRowValueDbObject
{
    public Guid Id { get; set; }
    public Guid RowId { get; set; }
    public Guid ColumnId { get; set; }
    public string? StringValue { get; set; }
    public int? IntegerValue { get; set; }
    public decimal? DecimalValue { get; set; }
    public bool? BooleanValue { get; set; }
    public DateTimeOffset? DateTimeOffsetValue { get; set; }
    public List<JournalRowValueHistory> Histories { get; set; } = [];

    /// <summary>
    /// Unlisted types fall back to StringValue. Both date kinds share DateTimeOffsetValue.
    /// </summary>
    public object? GetValue(PrimitiveDataType primitiveDataType) => primitiveDataType switch
    {
        PrimitiveDataType.Boolean => BooleanValue,
        PrimitiveDataType.Integer => IntegerValue,
        PrimitiveDataType.Decimal => DecimalValue,
        PrimitiveDataType.DateOnlyOffset or PrimitiveDataType.DateTimeOffset => DateTimeOffsetValue,
        _ => StringValue
    };

    public void SetValue(object? value, PrimitiveDataType primitiveDataType)
    {
        // Null input gives null text and counts as empty, which clears every field. For example,
        // 3.5 becomes "3.5" under the invariant culture.
        var text = Convert.ToString(value, CultureInfo.InvariantCulture);
        var isEmpty = string.IsNullOrWhiteSpace(text);

        StringValue = primitiveDataType == PrimitiveDataType.String ? text : null;
        // Text like "42" parses, while "4.2" throws FormatException.
        IntegerValue = primitiveDataType == PrimitiveDataType.Integer && !isEmpty ? int.Parse(text!, NumberStyles.Integer, CultureInfo.InvariantCulture) : null;
        DecimalValue = primitiveDataType == PrimitiveDataType.Decimal && !isEmpty ? new DecimalConvertor().ConvertToDecimal(value!) : null;
        // A boxed bool is used as is; other input is parsed as text, such as "true" or "False".
        BooleanValue = primitiveDataType == PrimitiveDataType.Boolean && !isEmpty ? value as bool? ?? bool.Parse(text!) : null;
        // A DateTime converts implicitly to DateTimeOffset; any other value is parsed from its
        // invariant text.
        DateTimeOffsetValue = primitiveDataType is PrimitiveDataType.DateOnlyOffset or PrimitiveDataType.DateTimeOffset && !isEmpty
            ? value as DateTimeOffset? ?? (value is DateTime dateTime ? dateTime : DateTimeOffset.Parse(text!, CultureInfo.InvariantCulture))
            : null;
    }

    public bool SetValueHistoryIfValueChanged(IJournalRowValueHistoryDbObject history, object? newValue, PrimitiveDataType primitiveDataType)
    {
        var previousValue = GetValue(primitiveDataType);
        SetValue(newValue, primitiveDataType);

        // The new value is already stored at this point. Equals compares the boxed values, so 5
        // against 5, or null against null, returns false and adds no history.
        if (Equals(previousValue, GetValue(primitiveDataType)))
        {
            return false;
        }

        var valueHistory = (JournalRowValueHistory)history;
        valueHistory.PreviousValue = Convert.ToString(previousValue, CultureInfo.InvariantCulture);
        Histories.Add(valueHistory);
        return true;
    }
}
