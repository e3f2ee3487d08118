/*
 * Response record for an expected value range: its kind plus an optional decimal value with lower
 * and upper tolerance, minimum, maximum and regular expression.
 */
using Prirovan.DigitalLabJournal.CrossCutting.Enums;

namespace Prirovan.DigitalLabJournal.Application.DataTypes;

public sealed record ExpectedValueRangeResponse
{
    public ExpectedValueRangeType ExpectedValueRangeType { get; set; }
    public decimal? DecimalValue { get; set; }
    public decimal? LowerTolerance { get; set; }
    public decimal? UpperTolerance { get; set; }
    public decimal? MinValue { get; set; }
    public decimal? MaxValue { get; set; }
    public string? Regex { get; set; }
}
