/*
 * Converts journal row-value storage objects into column-name/value pairs and back, using each
 * column's primitive data type to decide how the stored value is read or written. The list
 * overload of Map finds each value's column by ID and hands the pair to the single-value Map.
 * MapCreate builds a new storage object from an API request. RowValue holds the column name and
 * typed value, and orders two values only when both hold the same supported type, with null values
 * first.
 */
using Prirovan.DigitalLabJournal.Application.Database.Abstractions.Journals.Dbo;
using Prirovan.DigitalLabJournal.Application.Database.Abstractions.Journals.Repositories;
using Prirovan.DigitalLabJournal.Application.JournalRows.RowValueApi;

namespace Prirovan.DigitalLabJournal.Application.JournalRows;

public sealed class JournalRowValueMapper
{
    public List<RowValue> Map(IReadOnlyList<IJournalRowValueDbObject> rows, IReadOnlyList<IJournalColumnDbObject> columns)
    {
        // First throws InvalidOperationException if a value's ColumnId matches no column. The
        // column search is linear for every row, so cost grows with rows times columns. The output
        // keeps the order of rows.
        return rows.Select(row => Map(row, columns.First(li => li.Id == row.ColumnId))).ToList();
    }

    public RowValue Map(IJournalRowValueDbObject row, IJournalColumnDbObject column)
    {
        // The stored value carries no type of its own here; the column's primitive data type
        // decides what CLR type comes back.
        var value = row.GetValue(column.ColumnPrimitiveDataType);
        return new RowValue { ColumnName = column.Name, Value = value };
    }

    public IJournalRowValueDbObject MapCreate(IJournalRowValueRepository factory, RowValueApiRequest rowValueRequest, IJournalColumnDbObject column)
    {
        // Obtains a fresh value object from the repository by passing null, then fills it in; it
        // is not persisted here.
        var rowValueModel = factory.GetInstance(null);
        // Id!.Value throws InvalidOperationException when the column has no ID, so the column must
        // already be saved.
        rowValueModel.ColumnId = column.Id!.Value;
        // SetValue converts the request value according to the column's primitive type.
        rowValueModel.SetValue(rowValueRequest.Value, column.ColumnPrimitiveDataType);
        return rowValueModel;
    }
}

public sealed class RowValue : IComparable
{
    public string ColumnName { get; set; } = null!;
    public object? Value { get; set; }

    /// <summary>
    /// A null argument sorts before this value, and two null Values compare equal. A null Value
    /// sorts before any non-null one. Otherwise both Values must have the same listed CLR type. An
    /// argument that is not a RowValue fails the cast with InvalidCastException.
    /// </summary>
    public int CompareTo(object? obj)
    {
        if (obj == null)
        {
            return 1;
        }

        var rv = (RowValue)obj;
        if (Value == null && rv.Value == null)
        {
            return 0;
        }

        if (Value == null)
        {
            return -1;
        }

        if (rv.Value == null)
        {
            return 1;
        }

        // Kept only for the type name in the exception messages.
        var valueType = rv.Value;
        switch (Value)
        {
            case DateTimeOffset offset:
                if (rv.Value is DateTimeOffset offset1)
                {
                    return offset.CompareTo(offset1);
                }

                break;
            case bool b:
                if (rv.Value is bool b1)
                {
                    return b.CompareTo(b1);
                }

                break;
            case byte value:
                if (rv.Value is byte b2)
                {
                    return value.CompareTo(b2);
                }

                break;
            case sbyte b3:
                if (rv.Value is sbyte b4)
                {
                    return b3.CompareTo(b4);
                }

                break;
            case char c:
                if (rv.Value is char c1)
                {
                    return c.CompareTo(c1);
                }

                break;
            case decimal d:
                if (rv.Value is decimal d1)
                {
                    return d.CompareTo(d1);
                }

                break;
            case double d2:
                if (rv.Value is double d3)
                {
                    return d2.CompareTo(d3);
                }

                break;
            case float f:
                if (rv.Value is float f1)
                {
                    return f.CompareTo(f1);
                }

                break;
            case int i:
                if (rv.Value is int i1)
                {
                    return i.CompareTo(i1);
                }

                break;
            case uint u:
                if (rv.Value is uint u1)
                {
                    return u.CompareTo(u1);
                }

                break;
            case long l:
                if (rv.Value is long l1)
                {
                    return l.CompareTo(l1);
                }

                break;
            case ulong u2:
                if (rv.Value is ulong u3)
                {
                    return u2.CompareTo(u3);
                }

                break;
            case short s:
                if (rv.Value is short s1)
                {
                    return s.CompareTo(s1);
                }
                break;
            case ushort u4:
                if (rv.Value is ushort u5)
                {
                    return u4.CompareTo(u5);
                }
                break;
            case string s2:
                if (rv.Value is string s3)
                {
                    // Ordinal comparison is culture-independent and case-sensitive, so "Z" sorts
                    // before "a".
                    return string.Compare(s2, s3, StringComparison.Ordinal);
                }
                break;
            default:
                // Reached when this Value's type is not one of the listed cases.
                throw new ArgumentOutOfRangeException(nameof(obj), $"CompareTo for RowValue Column '{ColumnName}' is not implemented. Type '{obj.GetType()}', '{valueType.GetType()}'");
        }

        // Reached when the types differ, e.g. Value is int 5 and the other is long 5: the case
        // matches int, the inner test fails, break leads here.
        throw new ArgumentOutOfRangeException(nameof(obj), $"CompareTo for RowValue Column '{ColumnName}' is not implemented. Type '{obj.GetType()}', '{valueType.GetType()}'");
    }
}
