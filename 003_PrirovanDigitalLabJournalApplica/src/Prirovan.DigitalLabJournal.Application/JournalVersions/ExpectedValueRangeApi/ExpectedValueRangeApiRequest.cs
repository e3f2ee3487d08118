/*
 * Carries one expected-value rule for a journal column in an add or edit request: a rule type,
 * which starts as None, plus nullable target, tolerance, min/max and pattern fields.
 */
using Prirovan.DigitalLabJournal.CrossCutting.Enums;

namespace Prirovan.DigitalLabJournal.Application.JournalVersions.ExpectedValueRangeApi;

public sealed record ExpectedValueRangeApiRequest
{
    public ExpectedValueRangeType ExpectedValueRangeType { get; set; } = ExpectedValueRangeType.None;
    public decimal? DecimalValue { get; set; }
    public decimal? LowerTolerance { get; set; }
    public decimal? UpperTolerance { get; set; }
    public decimal? MinValue { get; set; }
    public decimal? MaxValue { get; set; }
    public string? Regex { get; set; }
}
