/*
 * Checks that the delete-journal page loads a real journal and leaves the loading overlay hidden
 * once it has rendered. The journal is created through the API first, then the page is rendered in
 * an admin-signed-in client context and waited on until the journal's QMCode appears.
 */
using Bunit;
using Microsoft.Extensions.DependencyInjection;
using MudBlazor;
using Prirovan.DigitalLabJournal.Client.Contracts.Managers;
using Prirovan.DigitalLabJournal.Client.Pages.JournalPages.Journals;
using Prirovan.DigitalLabJournal.Tests.ClientLogIn;
using Prirovan.DigitalLabJournal.Tests.Server;

namespace Prirovan.DigitalLabJournal.Tests.ClientJournals;

public sealed class DeleteJournalPageTests(ServerFactory factory) : IClassFixture<ServerFactory>
{
    [Fact]
    public async Task Delete_journal_page_shows_the_journal_and_hides_the_loading_overlay()
    {
        // The journal is created through a separate API login, so it exists on the server before
        // the page asks for it.
        var journal = await (await ClientApi.Login(factory)).AddJournal();
        await using var client = await ClientContext.SignedInAsAdmin(factory);

        client.Render<MudPopoverProvider>();
        var page = client.Render<DeleteJournalPage>(p => p.Add(h => h.JournalId, journal.Id));

        page.WaitForAssertion(() => Assert.Contains(journal.QMCode, page.Markup), TimeSpan.FromSeconds(10));
        // Read only after the markup shows the journal, so it checks the overlay state after
        // loading, not before.
        Assert.False(client.Services.GetRequiredService<IAppStateManager>().OverlayVisible);
    }
}
