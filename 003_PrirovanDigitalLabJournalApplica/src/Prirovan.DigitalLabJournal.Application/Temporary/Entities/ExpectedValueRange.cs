using Prirovan.DigitalLabJournal.Application.Database.Abstractions.Journals.Dbo;

namespace Prirovan.DigitalLabJournal.Application.Temporary.Entities;

public class ExpectedValueRange : IExpectedValueRangeDbObject
{
    public Guid Id { get; set; }
    public decimal? DecimalValue { get; set; }
    public decimal? LowerTolerance { get; set; }
    public decimal? UpperTolerance { get; set; }
    public decimal? MinValue { get; set; }
    public decimal? MaxValue { get; set; }
    public string? Regex { get; set; }
}
