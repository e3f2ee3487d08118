/*
 * Converts expected value ranges between the API request shape and the response shape. A clone
 * method produces a new request from an existing one. All three methods copy the same seven
 * properties, so a new range field must be added to each of them. Null input is treated
 * differently: Clone throws, mapping a null response gives an empty request, and mapping a null
 * request gives null.
 */
using Prirovan.DigitalLabJournal.Application.DataTypes;
using Prirovan.DigitalLabJournal.Application.JournalVersions.ExpectedValueRangeApi;

namespace Prirovan.DigitalLabJournal.Client.Infrastructure.ExpectedValueRanges;

public sealed class ExpectedValueRangesMapper
{
    /// <summary>
    /// Returns a new object carrying the same seven values, so edits to the copy's properties do
    /// not change the source. There is no null check; a null argument throws when its first
    /// property is read.
    /// </summary>
    public ExpectedValueRangeApiRequest Clone(ExpectedValueRangeApiRequest expectedValueRange)
    {
        return new ExpectedValueRangeApiRequest()
        {
            ExpectedValueRangeType = expectedValueRange.ExpectedValueRangeType,
            DecimalValue = expectedValueRange.DecimalValue,
            LowerTolerance = expectedValueRange.LowerTolerance,
            UpperTolerance = expectedValueRange.UpperTolerance,
            MinValue = expectedValueRange.MinValue,
            MaxValue = expectedValueRange.MaxValue,
            Regex = expectedValueRange.Regex,
        };
    }

    public ExpectedValueRangeApiRequest Map(ExpectedValueRangeResponse expectedValueRange)
    {
        // A missing range becomes a request with default values, so editors always have an object
        // to bind to.
        if (expectedValueRange == null)
        {
            return new ExpectedValueRangeApiRequest();
        }

        return new ExpectedValueRangeApiRequest()
        {
            ExpectedValueRangeType = expectedValueRange.ExpectedValueRangeType,
            DecimalValue = expectedValueRange.DecimalValue,
            LowerTolerance = expectedValueRange.LowerTolerance,
            UpperTolerance = expectedValueRange.UpperTolerance,
            MinValue = expectedValueRange.MinValue,
            MaxValue = expectedValueRange.MaxValue,
            Regex = expectedValueRange.Regex,
        };
    }

    public ExpectedValueRangeResponse Map(ExpectedValueRangeApiRequest expectedValueRange)
    {
        // Unlike the opposite direction, null stays null here, so a missing range is not stored as
        // an empty one.
        if (expectedValueRange == null)
        {
            return null;
        }

        return new ExpectedValueRangeResponse()
        {
            ExpectedValueRangeType = expectedValueRange.ExpectedValueRangeType,
            DecimalValue = expectedValueRange.DecimalValue,
            LowerTolerance = expectedValueRange.LowerTolerance,
            UpperTolerance = expectedValueRange.UpperTolerance,
            MinValue = expectedValueRange.MinValue,
            MaxValue = expectedValueRange.MaxValue,
            Regex = expectedValueRange.Regex,
        };
    }
}
