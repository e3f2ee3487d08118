/*
 * Checks that AddRowPage unsubscribes from the app state's small-screen event when it is disposed.
 * The page is given a random journal id, so loading fails and the page shows its error text, which
 * confirms initialization ran. The event's private field of the same name on AppStateManager holds
 * the handler delegate: it must be non-null while the page lives and null after disposal.
 */
using System.Reflection;
using Bunit;
using Microsoft.Extensions.DependencyInjection;
using MudBlazor;
using Prirovan.DigitalLabJournal.Client.Contracts.Managers;
using Prirovan.DigitalLabJournal.Client.Pages.JournalPages.Formgenerator;
using Prirovan.DigitalLabJournal.Client.Services;
using Prirovan.DigitalLabJournal.Tests.ClientLogIn;
using Prirovan.DigitalLabJournal.Tests.Server;

namespace Prirovan.DigitalLabJournal.Tests.ClientJournals;

public sealed class AddRowPageTests(ServerFactory factory) : IClassFixture<ServerFactory>
{
    [Fact]
    public async Task Add_row_page_stops_following_the_screen_size_when_left()
    {
        await using var client = await ClientContext.SignedInAsAdmin(factory);

        // MudBlazor components that use popovers need this provider rendered in the same context.
        client.Render<MudPopoverProvider>();
        var page = client.Render<AddRowPage>(p => p.Add(h => h.JournalId, Guid.NewGuid()));
        // Waits up to ten seconds for the failed load message. This ensures the page finished
        // initializing, and so subscribing, before the handler field is read.
        page.WaitForAssertion(() => Assert.Contains("Journal could not be loaded", page.Markup), TimeSpan.FromSeconds(10));

        var appState = client.Services.GetRequiredService<IAppStateManager>();
        var handlers = typeof(AppStateManager).GetField(nameof(IAppStateManager.IsSmallScreenChanged), BindingFlags.Instance | BindingFlags.NonPublic)!;
        Assert.NotNull(handlers.GetValue(appState));
        // The field being null afterwards also means the page was the only subscriber at this
        // point.
        await client.DisposeComponentsAsync();
        Assert.Null(handlers.GetValue(appState));
    }
}
