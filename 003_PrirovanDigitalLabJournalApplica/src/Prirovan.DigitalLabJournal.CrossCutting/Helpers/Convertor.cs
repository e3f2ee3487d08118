/*
 * Checks whether a raw value can be read as a given primitive data type without keeping the
 * converted value; the decimal check defers to DecimalConvertor.
 */
using System.Globalization;
using Prirovan.DigitalLabJournal.CrossCutting.Enums;

namespace Prirovan.DigitalLabJournal.CrossCutting.Helpers;

public sealed class Convertor
{
    public bool TryConvertValueToPrimitiveDataType(object value, PrimitiveDataType primitiveDataType)
    {
        // A null value fails for every type, String included.
        if (value is null)
        {
            return false;
        }

        // The text is taken in the invariant culture, so a double 1.5 becomes "1.5" whatever the
        // thread culture.
        var text = Convert.ToString(value, CultureInfo.InvariantCulture);
        // Integer fails on a fraction or an int overflow, e.g. "1.5" or "3000000000". Boolean
        // accepts only a bool or "true"/"false" in any case. Date text is tried in the invariant
        // culture, then the current one. Unknown enum values fail.
        return primitiveDataType switch
        {
            PrimitiveDataType.Boolean => value is bool || bool.TryParse(text, out _),
            PrimitiveDataType.Integer => int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out _),
            PrimitiveDataType.String => true,
            PrimitiveDataType.Decimal => DecimalConvertor.TryConvert(value, out _),
            PrimitiveDataType.DateOnlyOffset or PrimitiveDataType.DateTimeOffset => value is DateTimeOffset or DateTime
                || DateTimeOffset.TryParse(text, CultureInfo.InvariantCulture, DateTimeStyles.None, out _)
                || DateTimeOffset.TryParse(text, CultureInfo.CurrentCulture, DateTimeStyles.None, out _),
            _ => false
        };
    }
}
