/*
 * Settable definition of one journal column: name, description, sort position, display format and
 * alignment, input requirement with an optional custom message, data type id, default and example
 * values, and a decimal place limit.
 */
using Prirovan.DigitalLabJournal.Application.Database.Abstractions.Enums;
using Prirovan.DigitalLabJournal.CrossCutting.Enums;

namespace Prirovan.DigitalLabJournal.Application.Database.Abstractions.Journals.Dbo;

/// <summary>
/// A column may carry its own expected value range; the data type navigation and the primitive kind
/// are read-only.
/// </summary>
public interface IJournalColumnDbObject
{
    Guid? Id { get; }
    string Name { get; set; }
    string? Description { get; set; }
    int SortOrder { get; set; }
    string? DisplayFormat { get; set; }
    TextAlign? TextAlign { get; set; }
    bool IsInputRequired { get; set; }
    string? CustomInputRequiredErrormessage { get; set; }
    Guid DataTypeId { get; set; }
    bool UseOnlyDefaultValue { get; set; }
    string? DefaultValue { get; set; }
    string? ExampleValue { get; set; }
    int? MaxDecimalPlaces { get; set; }
    IExpectedValueRangeDbObject? ExpectedValueRange { get; set; }
    IDataTypeDbObject DataType { get; }
    PrimitiveDataType ColumnPrimitiveDataType { get; }
}
