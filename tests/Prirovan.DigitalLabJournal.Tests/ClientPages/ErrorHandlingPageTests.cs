/*
 * Renders the client's ErrorHandlingPage against the ServerFactory test server and checks that two
 * mails result. One is the automatic report sent as soon as the page shows an exception; the other
 * is the text the user types and sends. Mails are read back as files from the mails folder under
 * the factory's FilesDirectory.
 */
using Bunit;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using MudBlazor;
using Prirovan.DigitalLabJournal.Client;
using Prirovan.DigitalLabJournal.Client.Helpers;
using Prirovan.DigitalLabJournal.Client.Shared.ErrorHandling;
using Prirovan.DigitalLabJournal.Tests.ClientLogIn;
using Prirovan.DigitalLabJournal.Tests.Server;
using PSC.Blazor.Components.BrowserDetect;

namespace Prirovan.DigitalLabJournal.Tests.ClientPages;

public sealed class ErrorHandlingPageTests(ServerFactory factory) : IClassFixture<ServerFactory>
{
    [Fact]
    public async Task Error_page_mails_the_automatic_feedback_and_the_users_feedback()
    {
        await using var client = new ClientContext(factory);
        var configuration = new ConfigurationBuilder()
            .AddInMemoryCollection([new("EnvironmentName", "Test"), new("SupportContactEmailInformation", "support@example.com")]).Build();
        client.Services.AddSingleton<IConfiguration>(configuration).AddConfiguration(configuration);
        client.Services.AddScoped<CultureManager>();
        // The browser-detect JS call is stubbed so the automatic report carries the user agent
        // Test browser, which one mail must contain.
        client.JSInterop.Setup<BrowserInfo>("browserDetect.getBrowserInfo").SetResult(new BrowserInfo { UserAgent = "Test browser", TimeZone = "Europe/Berlin" });
        // The MudBlazor popover provider is rendered into the same context before the page.
        client.Render<MudPopoverProvider>();

        var page = client.Render<ErrorHandlingPage>(p => p.Add(e => e.Exception, new InvalidOperationException("Scale not found")));
        // Rendering alone starts the automatic report; the test waits up to ten seconds for the
        // page to confirm it before typing the user's text.
        page.WaitForAssertion(() => Assert.Contains("Error feedback sent", page.Markup), TimeSpan.FromSeconds(10));
        page.Find("textarea").Change("The balance page broke while saving.");
        page.FindAll("button").Single(b => b.TextContent.Trim() == "Send").Click();

        var mails = Path.Combine(factory.FilesDirectory, "mails");
        // Sending is awaited by polling the mail folder until it holds both files.
        page.WaitForAssertion(() => Assert.Equal(2, Directory.GetFiles(mails).Length), TimeSpan.FromSeconds(10));
        var texts = Directory.GetFiles(mails).Select(File.ReadAllText).ToList();
        Assert.Contains(texts, t => t.Contains("Scale not found") && t.Contains("Test browser"));
        Assert.Contains(texts, t => t.Contains("The balance page broke while saving."));
    }
}
