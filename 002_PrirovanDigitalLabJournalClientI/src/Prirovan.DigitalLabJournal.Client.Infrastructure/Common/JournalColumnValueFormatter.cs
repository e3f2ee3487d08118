/*
 * Turns a raw journal cell value into display text for a given column, formatted in the current
 * culture.
 */
using System.Globalization;
using Microsoft.Extensions.Localization;
using Prirovan.DigitalLabJournal.Application.JournalVersions;

namespace Prirovan.DigitalLabJournal.Client.Infrastructure.Common;

public static class JournalColumnValueFormatter
{
    public static string GetParsedColumnValue(object? value, JournalColumnResponse column, IStringLocalizer localizer)
    {
        if (value is null)
        {
            return string.Empty;
        }

        // Booleans become the localized "Yes" or "No" text instead of True or False.
        if (value is bool boolValue)
        {
            return localizer[boolValue ? "Yes" : "No"];
        }

        var displayFormat = column.GetDisplayFormat();

        // A column display format is used only for IFormattable values. For example, 3.14159 with
        // format "F2" gives "3.14" under an English culture. Any other value, or a column with no
        // format, goes through Convert.ToString in the current culture.
        return value is IFormattable formattable && !string.IsNullOrEmpty(displayFormat)
            ? formattable.ToString(displayFormat, CultureInfo.CurrentCulture)
            : Convert.ToString(value, CultureInfo.CurrentCulture) ?? string.Empty;
    }
}
