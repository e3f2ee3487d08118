/*
 * Defines one journal column: sort order, display, input rules, default and example values,
 * decimal places, expected range and data type. It is exposed through IJournalColumnDbObject with
 * a nullable Id.
 */
using Prirovan.DigitalLabJournal.Application.Database.Abstractions.Enums;
using Prirovan.DigitalLabJournal.Application.Database.Abstractions.Journals.Dbo;
using Prirovan.DigitalLabJournal.CrossCutting.Enums;

namespace Prirovan.DigitalLabJournal.Application.Temporary.Entities;

public class JournalColumn : IJournalColumnDbObject
{
    public Guid Id { get; set; }
    public string Name { get; set; } = string.Empty;
    public string? Description { get; set; }
    public int SortOrder { get; set; }
    public string? DisplayFormat { get; set; }
    public TextAlign? TextAlign { get; set; }
    public bool IsInputRequired { get; set; }
    public string? CustomInputRequiredErrormessage { get; set; }
    public Guid DataTypeId { get; set; }
    public bool UseOnlyDefaultValue { get; set; }
    public string? DefaultValue { get; set; }
    public string? ExampleValue { get; set; }
    public int? MaxDecimalPlaces { get; set; }
    public ExpectedValueRange? ExpectedValueRange { get; set; }
    public DataType DataType { get; set; } = null!;
    /// <summary>
    /// Reads through the DataType navigation, so it throws NullReferenceException when that
    /// navigation was not loaded.
    /// </summary>
    public PrimitiveDataType ColumnPrimitiveDataType => DataType.PrimitiveDataType;

    Guid? IJournalColumnDbObject.Id => Id;
    IDataTypeDbObject IJournalColumnDbObject.DataType => DataType;

    IExpectedValueRangeDbObject? IJournalColumnDbObject.ExpectedValueRange
    {
        get => ExpectedValueRange;
        // The setter casts back to the concrete ExpectedValueRange, so another implementation
        // throws InvalidCastException. Null passes through.
        set => ExpectedValueRange = (ExpectedValueRange?)value;
    }
}
