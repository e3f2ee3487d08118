/*
 * Maps a data type's PrimitiveDataType to the CLR type used for a field.
 */
using Prirovan.DigitalLabJournal.Application.DataTypes;
using Prirovan.DigitalLabJournal.CrossCutting.Enums;

namespace Prirovan.DigitalLabJournal.Client.Extensions;

public static class DataTypeResponseExtensions
{
    /// <summary>
    /// Both date kinds map to DateTimeOffset, and any value not listed falls back to string.
    /// </summary>
    public static Type GetFieldType(this DataTypeResponse dataType) => dataType.PrimitiveDataType switch
    {
        PrimitiveDataType.Boolean => typeof(bool),
        PrimitiveDataType.Integer => typeof(int),
        PrimitiveDataType.Decimal => typeof(decimal),
        PrimitiveDataType.DateOnlyOffset or PrimitiveDataType.DateTimeOffset => typeof(DateTimeOffset),
        _ => typeof(string)
    };
}
