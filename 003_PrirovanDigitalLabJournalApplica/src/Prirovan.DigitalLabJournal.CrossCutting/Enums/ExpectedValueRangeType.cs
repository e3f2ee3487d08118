/*
 * Lists how an expected value is bounded: not at all, a value with tolerance, a minimum and
 * maximum, or a regular expression.
 */
namespace Prirovan.DigitalLabJournal.CrossCutting.Enums;

public enum ExpectedValueRangeType
{
    None,
    ExpectedValueWithTolerance,
    MinMax,
    RegularExpression
}
