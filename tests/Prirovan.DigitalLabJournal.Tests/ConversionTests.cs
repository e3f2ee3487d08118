/*
 * Checks the shared conversion helpers: which values Convertor accepts for each PrimitiveDataType,
 * how DecimalConvertor turns strings, integers and doubles into decimals, and how GetDecimalPlaces
 * counts fractional digits.
 */
using Prirovan.DigitalLabJournal.CrossCutting.Enums;
using Prirovan.DigitalLabJournal.CrossCutting.Extensions;
using Prirovan.DigitalLabJournal.CrossCutting.Helpers;

namespace Prirovan.DigitalLabJournal.Tests;

public class ConversionTests
{
    [Theory]
    [InlineData("12", PrimitiveDataType.Integer, true)]
    [InlineData("12.5", PrimitiveDataType.Integer, false)]
    [InlineData("1.25", PrimitiveDataType.Decimal, true)]
    [InlineData("abc", PrimitiveDataType.Decimal, false)]
    [InlineData("true", PrimitiveDataType.Boolean, true)]
    [InlineData("yes", PrimitiveDataType.Boolean, false)]
    [InlineData("2024-01-10T08:00:00+01:00", PrimitiveDataType.DateTimeOffset, true)]
    [InlineData("not a date", PrimitiveDataType.DateOnlyOffset, false)]
    [InlineData("anything", PrimitiveDataType.String, true)]
    public void Values_convert_only_to_matching_primitive_types(object value, PrimitiveDataType type, bool expected)
    {
        // Only the boolean answer is checked: 12.5 fails for Integer, yes fails for Boolean, and
        // any text passes for String.
        Assert.Equal(expected, new Convertor().TryConvertValueToPrimitiveDataType(value, type));
    }

    [Fact]
    public void Decimal_convertor_reads_numbers_and_text_and_refuses_garbage()
    {
        var convertor = new DecimalConvertor();

        Assert.Equal(1.25m, convertor.ConvertToDecimal("1.25"));
        Assert.Equal(3m, convertor.ConvertToDecimal(3));
        Assert.Equal(2.5m, convertor.ConvertToDecimal(2.5d));
        // Unparsable text throws FormatException rather than yielding zero.
        Assert.Throws<FormatException>(() => convertor.ConvertToDecimal("abc"));
    }

    [Theory]
    [InlineData("1.250", 2)]
    [InlineData("3", 0)]
    [InlineData("0.001", 3)]
    public void Decimal_places_ignore_trailing_zeros(string value, int expected)
    {
        // Trailing zeros do not count: 1.250 gives 2 places, 3 gives 0 and 0.001 gives 3.
        Assert.Equal(expected, new DecimalConvertor().ConvertToDecimal(value).GetDecimalPlaces());
    }
}
