/*
 * Settable bounds of an expected value range: a value with tolerances, a minimum and maximum, and
 * a pattern, each optional.
 */
namespace Prirovan.DigitalLabJournal.Application.Database.Abstractions.Journals.Dbo;

public interface IExpectedValueRangeDbObject
{
    decimal? DecimalValue { get; set; }
    decimal? LowerTolerance { get; set; }
    decimal? UpperTolerance { get; set; }
    decimal? MinValue { get; set; }
    decimal? MaxValue { get; set; }
    string? Regex { get; set; }
}
