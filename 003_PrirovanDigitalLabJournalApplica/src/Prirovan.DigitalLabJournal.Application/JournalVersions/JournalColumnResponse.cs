/*
 * Holds one journal column's settings and resolves its display format and text alignment,
 * preferring the column's own value, then its data type's, else null.
 */
using Prirovan.DigitalLabJournal.Application.Database.Abstractions.Enums;
using Prirovan.DigitalLabJournal.Application.DataTypes;

namespace Prirovan.DigitalLabJournal.Application.JournalVersions;

public sealed record JournalColumnResponse
{
    public Guid Id { get; set; } = Guid.Empty;
    public string Name { get; set; } = null!;
    public string Description { get; set; } = null!;
    public int SortOrder { get; set; }
    public string DisplayFormat { get; set; } = null!;
    public TextAlign? TextAlign { get; set; }
    public bool IsInputRequired { get; set; } = false;
    public string CustomInputRequiredErrormessage { get; set; } = null!;
    public bool UseOnlyDefaultValue { get; set; } = false;
    public string DefaultValue { get; set; } = null!;
    public string ExampleValue { get; set; } = null!;
    public int? MaxDecimalPlaces { get; set; }

    /// <summary>
    /// Both getters read this only when the column's own value is unset, so it must be assigned
    /// before calling them in that case.
    /// </summary>
    public DataTypeResponse DataType { get; set; } = null!;
    public ExpectedValueRangeResponse ExpectedValue { get; set; } = null!;

    /// <summary>
    /// An empty string counts as unset: with DisplayFormat "" and a data-type format "N2", the
    /// result is "N2".
    /// </summary>
    public string GetDisplayFormat()
    {
        if (!String.IsNullOrEmpty(DisplayFormat))
        {
            return DisplayFormat;
        }
        if (!String.IsNullOrEmpty(DataType.DisplayFormat))
        {
            return DataType.DisplayFormat;
        }

        return null;
    }

    /// <summary>
    /// Here only null counts as unset, so any column alignment wins.
    /// </summary>
    public TextAlign? GetTextAlign()
    {
        if (TextAlign != null)
        {
            return TextAlign;
        }
        if (DataType.TextAlign != null)
        {
            return DataType.TextAlign;
        }

        return null;
    }
}
