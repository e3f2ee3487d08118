/*
 * Switches the current culture and UI culture to de-DE, renders three client culture-info
 * components and checks their markup for the culture name, its display name, the full date-time
 * pattern and the local time zone's display name.
 */
using System.Globalization;
using Bunit;
using Prirovan.DigitalLabJournal.Client.Pages.AppInfo.Localization.Properties;
using Prirovan.DigitalLabJournal.Tests.ClientLogIn;

namespace Prirovan.DigitalLabJournal.Tests.ClientPages;

public sealed class CulturePagesTests
{
    [Fact]
    public async Task Culture_pages_show_the_current_cultures_data()
    {
        // Both cultures are saved first and put back in finally, because they are ambient state
        // that would otherwise change number and date formatting for later tests.
        var (culture, uiCulture) = (CultureInfo.CurrentCulture, CultureInfo.CurrentUICulture);
        CultureInfo.CurrentCulture = CultureInfo.CurrentUICulture = CultureInfo.GetCultureInfo("de-DE");
        try
        {
            await using var client = new ClientContext();

            var info = client.Render<CurrentCultureInfo>().Markup;
            Assert.Contains("de-DE", info);
            Assert.Contains("Deutsch (Deutschland)", info);
            Assert.Contains("dddd, d. MMMM yyyy HH:mm:ss", client.Render<CurrentCultureDateTimeFormat>().Markup);
            Assert.Contains(TimeZoneInfo.Local.DisplayName, client.Render<CurrentCultureTimeZoneInfo>().Markup);
        }
        finally
        {
            (CultureInfo.CurrentCulture, CultureInfo.CurrentUICulture) = (culture, uiCulture);
        }
    }
}
