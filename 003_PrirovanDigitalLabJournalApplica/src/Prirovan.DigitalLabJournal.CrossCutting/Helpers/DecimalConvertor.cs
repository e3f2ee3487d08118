/*
 * Turns raw values into decimals: boxed decimals pass through, other numeric types convert
 * directly, and anything else is parsed from its invariant text, first by invariant and then by
 * current culture rules. ConvertToDecimal throws FormatException where TryConvert fails, and
 * Convertor's Decimal check reuses TryConvert.
 */
using System.Globalization;

namespace Prirovan.DigitalLabJournal.CrossCutting.Helpers;

public sealed class DecimalConvertor
{
    public decimal ConvertToDecimal(object value)
    {
        if (TryConvert(value, out var result))
        {
            return result;
        }

        throw new FormatException($"Value '{value}' is not convertible to a decimal.");
    }

    internal static bool TryConvert(object? value, out decimal result)
    {
        // Setting the out value first leaves it at zero on every failing path.
        result = 0;
        switch (value)
        {
            case null:
                return false;
            case decimal decimalValue:
                result = decimalValue;
                return true;
            // Numeric types skip text. A float or double beyond decimal's range, NaN or infinity
            // makes Convert.ToDecimal throw OverflowException, which is reported as failure.
            case sbyte or byte or short or ushort or int or uint or long or ulong or float or double:
                try
                {
                    result = Convert.ToDecimal(value, CultureInfo.InvariantCulture);
                    return true;
                }
                catch (OverflowException)
                {
                    return false;
                }
        }

        // Strings and all other types reach here; a bool, for instance, becomes "True" and fails
        // both parses.
        var text = Convert.ToString(value, CultureInfo.InvariantCulture);
        // NumberStyles.Float allows a sign, a point and an exponent but no thousands separators,
        // so "1e3" gives 1000 and "1,5" fails in the invariant culture. The current-culture retry
        // then reads "1,5" as 1.5 where the comma is the decimal separator.
        return decimal.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out result)
            || decimal.TryParse(text, NumberStyles.Float, CultureInfo.CurrentCulture, out result);
    }
}
