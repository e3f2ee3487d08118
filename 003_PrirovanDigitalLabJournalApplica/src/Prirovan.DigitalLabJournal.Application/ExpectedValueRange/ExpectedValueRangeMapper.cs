/*
 * Converts between the stored expected-value-range object and its API request.
 * GetExpectedValueRangeType infers the range type from which fields are set on a stored object.
 * MapCreate goes the other way: it takes a fresh instance from the repository and copies only the
 * fields that belong to the requested type.
 */
using Prirovan.DigitalLabJournal.Application.Database.Abstractions.Journals.Dbo;
using Prirovan.DigitalLabJournal.Application.Database.Abstractions.Journals.Repositories;
using Prirovan.DigitalLabJournal.Application.Exceptions;
using Prirovan.DigitalLabJournal.Application.JournalVersions.ExpectedValueRangeApi;
using Prirovan.DigitalLabJournal.CrossCutting.Enums;

namespace Prirovan.DigitalLabJournal.Application.ExpectedValueRange;

public sealed class ExpectedValueRangeMapper
{
    /// <summary>
    /// The checks run in priority order: DecimalValue, then Min or Max, then a non-blank Regex. An
    /// object with both DecimalValue and MinValue set reports ExpectedValueWithTolerance, and a
    /// whitespace-only Regex gives None.
    /// </summary>
    public ExpectedValueRangeType GetExpectedValueRangeType(IExpectedValueRangeDbObject expectedValueRange)
    {
        if (expectedValueRange.DecimalValue.HasValue)
        {
            return ExpectedValueRangeType.ExpectedValueWithTolerance;
        }

        if (expectedValueRange.MinValue.HasValue || expectedValueRange.MaxValue.HasValue)
        {
            return ExpectedValueRangeType.MinMax;
        }

        if (!string.IsNullOrWhiteSpace(expectedValueRange.Regex))
        {
            return ExpectedValueRangeType.RegularExpression;
        }

        return ExpectedValueRangeType.None;
    }

    public IExpectedValueRangeDbObject? MapCreate(IExpectedValueRangeRepository expectedValueRangeRepository, ExpectedValueRangeApiRequest? expectedValueRange)
    {
        // A missing request or a None type means there is no range, so null is returned before any
        // instance is requested from the repository.
        if (expectedValueRange == null ||
            expectedValueRange.ExpectedValueRangeType == ExpectedValueRangeType.None)
        {
            return null;
        }

        var dboExpectedValueRange = expectedValueRangeRepository.GetInstance();
        switch (expectedValueRange.ExpectedValueRangeType)
        {
            // Both tolerances are copied as given, even if they are null.
            case ExpectedValueRangeType.ExpectedValueWithTolerance:
                dboExpectedValueRange.DecimalValue = expectedValueRange.DecimalValue;
                dboExpectedValueRange.LowerTolerance = expectedValueRange.LowerTolerance;
                dboExpectedValueRange.UpperTolerance = expectedValueRange.UpperTolerance;
                break;

            case ExpectedValueRangeType.MinMax:
                // The null-forgiving operators only affect compiler warnings, so a null Min or Max
                // is still copied as null.
                dboExpectedValueRange.MinValue = expectedValueRange.MinValue!;
                dboExpectedValueRange.MaxValue = expectedValueRange.MaxValue!;
                break;

            case ExpectedValueRangeType.RegularExpression:
                dboExpectedValueRange.Regex = expectedValueRange.Regex;
                break;
            // Reached only for enum values outside the three handled cases, since None was
            // filtered out above, for example an undefined number cast to the enum.
            default:
                throw new ExpectedValueRangeTypeException(nameof(expectedValueRange.ExpectedValueRangeType), expectedValueRange.ExpectedValueRangeType, null);
        }

        return dboExpectedValueRange;
    }
}
