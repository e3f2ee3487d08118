using Prirovan.DigitalLabJournal.Application.Database.Abstractions.Journals.Dbo;
using Prirovan.DigitalLabJournal.Application.Database.Abstractions.Journals.Repositories;
using Prirovan.DigitalLabJournal.Application.Exceptions;
using Prirovan.DigitalLabJournal.Application.JournalVersions.ExpectedValueRangeApi;
using Prirovan.DigitalLabJournal.CrossCutting.Enums;

namespace Prirovan.DigitalLabJournal.Application.ExpectedValueRange;

public sealed class ExpectedValueRangeMapper
{
    public ExpectedValueRangeType GetExpectedValueRangeType(IExpectedValueRangeDbObject expectedValueRange)
    {
        if (expectedValueRange.DecimalValue.HasValue)
        {
            return ExpectedValueRangeType.MatchingValue;
        }

        if (expectedValueRange.MinValue.HasValue || expectedValueRange.MaxValue.HasValue)
        {
            return ExpectedValueRangeType.Range;
        }

        if (!string.IsNullOrWhiteSpace(expectedValueRange.Regex))
        {
            return ExpectedValueRangeType.RegexMatching;
        }

        return ExpectedValueRangeType.NoStrictRange;
    }

    public IExpectedValueRangeDbObject? MapCreate(IExpectedValueRangeRepository expectedValueRangeRepository, ExpectedValueRangeApiRequest? expectedValueRange)
    {
        if (expectedValueRange == null ||
            expectedValueRange.ExpectedValueRangeType == ExpectedValueRangeType.NoStrictRange)
        {
            return null;
        }

        var dboExpectedValueRange = expectedValueRangeRepository.GetInstance();
        switch (expectedValueRange.ExpectedValueRangeType)
        {
            case ExpectedValueRangeType.MatchingValue:
                dboExpectedValueRange.DecimalValue = expectedValueRange.DecimalValue;
                dboExpectedValueRange.LowerTolerance = expectedValueRange.LowerTolerance;
                dboExpectedValueRange.UpperTolerance = expectedValueRange.UpperTolerance;
                break;

            case ExpectedValueRangeType.Range:
                dboExpectedValueRange.MinValue = expectedValueRange.MinValue!;
                dboExpectedValueRange.MaxValue = expectedValueRange.MaxValue!;
                break;

            case ExpectedValueRangeType.RegexMatching:
                dboExpectedValueRange.Regex = expectedValueRange.Regex;
                break;
            default:
                throw new ExpectedValueRangeTypeException(nameof(expectedValueRange.ExpectedValueRangeType), expectedValueRange.ExpectedValueRangeType, null);
        }

        return dboExpectedValueRange;
    }
}
