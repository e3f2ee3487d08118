/*
 * Read-only view of a stored data type with a nullable Id and an optional expected value range;
 * DataTypeMapper throws when it maps one whose Id is null.
 */
using Prirovan.DigitalLabJournal.Application.Database.Abstractions.Enums;
using Prirovan.DigitalLabJournal.CrossCutting.Enums;

namespace Prirovan.DigitalLabJournal.Application.Database.Abstractions.Journals.Dbo;

public interface IDataTypeDbObject
{
    Guid? Id { get; }
    string Name { get; }
    string? Unit { get; }
    string? DisplayFormat { get; }
    TextAlign? TextAlign { get; }
    PrimitiveDataType PrimitiveDataType { get; }
    bool IsSystemType { get; }
    IExpectedValueRangeDbObject? ExpectedValueRange { get; }
}
