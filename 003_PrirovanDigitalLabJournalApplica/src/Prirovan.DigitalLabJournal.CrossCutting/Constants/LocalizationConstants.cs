/*
 * Lists the UI culture names offered for localization, English and German.
 */
namespace Prirovan.DigitalLabJournal.CrossCutting.Constants;

public static class LocalizationConstants
{
    public static readonly string[] SupportedUICultures = ["en-US", "de-DE"];
}
