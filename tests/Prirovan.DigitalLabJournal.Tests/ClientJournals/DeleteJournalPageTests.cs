/*
 * Renders DeleteJournalPage for a journal created through the API. It checks that the page shows
 * the journal's QM code and that the app state's loading overlay is off by then. An admin access
 * token comes from a direct login call and goes into the context's local storage. The
 * authorization services the page's policies need are added on top of ClientContext's set.
 */
using Blazored.LocalStorage;
using Bunit;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.Extensions.DependencyInjection;
using MudBlazor;
using Prirovan.DigitalLabJournal.Application.Features.Account.Commands.Login;
using Prirovan.DigitalLabJournal.Client;
using Prirovan.DigitalLabJournal.Client.Contracts.Managers;
using Prirovan.DigitalLabJournal.Client.Pages.JournalPages.Journals;
using Prirovan.DigitalLabJournal.CrossCutting.Endpoints;
using Prirovan.DigitalLabJournal.CrossCutting.Enums;
using Prirovan.DigitalLabJournal.Tests.ClientLogIn;
using Prirovan.DigitalLabJournal.Tests.Server;

namespace Prirovan.DigitalLabJournal.Tests.ClientJournals;

public sealed class DeleteJournalPageTests(ServerFactory factory) : IClassFixture<ServerFactory>
{
    [Fact]
    public async Task Delete_journal_page_shows_the_journal_and_hides_the_loading_overlay()
    {
        // The journal is created on the server first, so the page has one to load by its id.
        var journal = await (await ClientApi.Login(factory)).AddJournal();
        // A separate login through the factory's ApiService supplies the token the bUnit client
        // will send.
        var login = await factory.CreateApiService().Post<LoginCommand, LoginResponse>(new AccountEndpoints().Login(),
            new LoginCommand { Email = ServerFactory.AdminEmail, Password = ServerFactory.AdminPassword });
        await using var client = new ClientContext(factory);
        // ClientContext registers no authorization, so the policies, the cascading authentication
        // state and the default authorization service are added here before rendering.
        client.Services.Add_Policies();
        client.Services.AddCascadingAuthenticationState();
        client.Services.AddTransient<IAuthorizationService, DefaultAuthorizationService>();
        await client.Services.GetRequiredService<ILocalStorageService>().SetItemAsync(nameof(AppLocalStorage.AccessToken), login.Payload.AuthResponse.AccessToken);

        client.Render<MudPopoverProvider>();
        var page = client.Render<DeleteJournalPage>(p => p.Add(h => h.JournalId, journal.Id));

        // Waits up to 10 seconds for the journal to load and its QM code to appear.
        page.WaitForAssertion(() => Assert.Contains(journal.QMCode, page.Markup), TimeSpan.FromSeconds(10));
        // This runs only after the journal is shown, so it tests the overlay once loading has
        // finished.
        Assert.False(client.Services.GetRequiredService<IAppStateManager>().OverlayVisible);
    }
}
