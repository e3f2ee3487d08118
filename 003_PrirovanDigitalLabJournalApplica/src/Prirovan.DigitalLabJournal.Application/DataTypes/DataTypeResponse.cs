/*
 * Response record for one data type: id, name, optional unit, display format and alignment,
 * primitive kind, system flag and expected value range. Name is non-nullable but starts unset.
 */
using Prirovan.DigitalLabJournal.Application.Database.Abstractions.Enums;
using Prirovan.DigitalLabJournal.CrossCutting.Enums;

namespace Prirovan.DigitalLabJournal.Application.DataTypes;

public sealed record DataTypeResponse
{
    public Guid Id { get; set; }
    public string Name { get; set; } = null!;
    public string? Unit { get; set; }
    public string? DisplayFormat { get; set; }
    public TextAlign? TextAlign { get; set; }
    public PrimitiveDataType PrimitiveDataType { get; set; }
    public bool IsSystemType { get; set; }
    public ExpectedValueRangeResponse? ExpectedValue { get; set; }
}
