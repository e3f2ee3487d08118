/*
 * Describes a column data type: name, unit, display format, alignment, primitive type and expected
 * range. Explicit IDataTypeDbObject members expose Id as a nullable GUID and the range as its
 * interface type.
 */
using Prirovan.DigitalLabJournal.Application.Database.Abstractions.Enums;
using Prirovan.DigitalLabJournal.Application.Database.Abstractions.Journals.Dbo;
using Prirovan.DigitalLabJournal.CrossCutting.Enums;

namespace Prirovan.DigitalLabJournal.Application.Temporary.Entities;

public class DataType : IDataTypeDbObject
{
    public Guid Id { get; set; }
    public string Name { get; set; } = string.Empty;
    public string? Unit { get; set; }
    public string? DisplayFormat { get; set; }
    public TextAlign? TextAlign { get; set; }
    public PrimitiveDataType PrimitiveDataType { get; set; }
    public bool IsSystemType { get; set; }
    public ExpectedValueRange? ExpectedValueRange { get; set; }

    Guid? IDataTypeDbObject.Id => Id;
    IExpectedValueRangeDbObject? IDataTypeDbObject.ExpectedValueRange => ExpectedValueRange;
}
