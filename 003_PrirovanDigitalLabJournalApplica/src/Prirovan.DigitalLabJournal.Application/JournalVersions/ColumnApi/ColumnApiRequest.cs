/*
 * Defines the column payload of a journal version request, which ColumnApiRequestBasicValidator
 * checks before use.
 */
using Prirovan.DigitalLabJournal.Application.Database.Abstractions.Enums;
using Prirovan.DigitalLabJournal.Application.JournalVersions.ExpectedValueRangeApi;

namespace Prirovan.DigitalLabJournal.Application.JournalVersions.ColumnApi;

public sealed record ColumnApiRequest
{
    public string Name { get; set; }
    public string Description { get; set; }
    public int SortOrder { get; set; }
    public string DisplayFormat { get; set; }
    public TextAlign? TextAlign { get; set; }
    /// <summary>
    /// Input is required unless the caller explicitly sends false.
    /// </summary>
    public bool IsInputRequired { get; set; } = true;
    public string CustomInputRequiredErrormessage { get; set; }
    public Guid DataTypeId { get; set; }
    public bool UseOnlyDefaultValue { get; set; }
    public string DefaultValue { get; set; }
    public string ExampleValue { get; set; }
    public int? MaxDecimalPlaces { get; set; }
    /// <summary>
    /// Starts as an empty range, so the validator's NotNull check fails only when a caller sets
    /// this to null.
    /// </summary>
    public ExpectedValueRangeApiRequest ExpectedValueRange { get; set; } = new();
}
