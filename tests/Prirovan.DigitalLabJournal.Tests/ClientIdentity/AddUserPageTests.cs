/*
 * Drives the AddUser page in bUnit against the in-process test server. It checks that a role
 * assigned in the role dialog and then deleted from the page's list is not given to the new user.
 * The admin first creates two roles over the API, and the bUnit context gets the admin's access
 * token in its local storage. The page then assigns both roles, deletes one, fills the form and
 * submits. The outcome is read back over the admin's API connection, polling until the user
 * appears.
 */
using Blazored.LocalStorage;
using Bunit;
using Microsoft.Extensions.DependencyInjection;
using MudBlazor;
using Prirovan.DigitalLabJournal.Application.Features.Identity.Roles.Commands.CreateRole;
using Prirovan.DigitalLabJournal.Application.Features.Identity.Users.Queries.GetUserForEdit;
using Prirovan.DigitalLabJournal.Application.Features.Identity.Users.Queries.GetUsers;
using Prirovan.DigitalLabJournal.Client;
using Prirovan.DigitalLabJournal.Client.Consumers;
using Prirovan.DigitalLabJournal.Client.Contracts.Consumers;
using Prirovan.DigitalLabJournal.Client.Pages.Identity.Users;
using Prirovan.DigitalLabJournal.Client.Providers;
using Prirovan.DigitalLabJournal.CrossCutting.Endpoints;
using Prirovan.DigitalLabJournal.CrossCutting.Enums;
using Prirovan.DigitalLabJournal.Tests.ClientLogIn;
using Prirovan.DigitalLabJournal.Tests.Server;

namespace Prirovan.DigitalLabJournal.Tests.ClientIdentity;

public sealed class AddUserPageTests(ServerFactory factory) : IClassFixture<ServerFactory>
{
    [Fact]
    public async Task A_role_removed_from_the_list_before_saving_is_not_given_to_the_user()
    {
        var admin = await factory.LoginAsAdmin();
        // Both role names must exist on the server for the dialog to list them; the results of
        // these posts are not checked.
        foreach (var name in new[] { "Lab Reader", "Group Manager" })
        {
            await admin.Post<CreateRoleCommand, CreateRoleResponse>(new RoleEndpoints().CreateRole(), new CreateRoleCommand { Name = name });
        }

        await using var client = new ClientContext(factory);
        // ClientContext registers none of these three, so they are added before anything renders.
        client.Services.AddScoped<IRolesClient, RolesClient>();
        client.Services.AddScoped<IUsersClient, UsersClient>();
        client.Services.AddScoped<SnackbarApiExceptionProvider>();
        var token = (await factory.LoginResponse(ServerFactory.AdminEmail, ServerFactory.AdminPassword)).AuthResponse.AccessToken;
        // The token goes in under the same key the client keeps its access token under, before the
        // first render, so the page's own API calls run as the admin.
        await client.Services.GetRequiredService<ILocalStorageService>().SetItemAsync(nameof(AppLocalStorage.AccessToken), token);
        client.Render<MudPopoverProvider>();
        // MudBlazor dialogs render inside the dialog provider, so dialog content is searched in
        // dialogs.Markup, not in page.Markup.
        var dialogs = client.Render<MudDialogProvider>();
        var page = client.Render<AddUser>();

        // The floating action button opens the role dialog. Waiting up to 10 seconds for "Group
        // Manager" in its markup means the roles have been loaded from the server.
        page.Find("button.mud-fab").Click();
        dialogs.WaitForAssertion(() => Assert.Contains("Group Manager", dialogs.Markup), TimeSpan.FromSeconds(10));
        foreach (var name in new[] { "Lab Reader", "Group Manager" })
        {
            // Rows are matched by the role name in their text. Single throws if a name shows up in
            // no row or in more than one.
            dialogs.FindAll("tr").Single(row => row.TextContent.Contains(name)).QuerySelector("input[type=checkbox]")!.Change(true);
        }
        dialogs.FindAll("button").Single(b => b.TextContent == "Assign").Click();
        page.WaitForAssertion(() => Assert.Contains("Group Manager", page.Markup));
        // The first button in the Group Manager row of the page's list asks for deletion.
        page.FindAll("tr").Single(row => row.TextContent.Contains("Group Manager")).QuerySelector("button")!.Click();
        // Finding and clicking Delete inside WaitForAssertion retries until the confirmation
        // dialog has rendered that button.
        dialogs.WaitForAssertion(() => dialogs.FindAll("button").Single(b => b.TextContent == "Delete").Click());

        // A fresh address per run keeps this user distinct from users that other tests create on
        // the same server.
        var email = $"roles-{Guid.NewGuid():N}@digitallabjournal.local";
        // Text inputs are addressed by position: indexes 1, 2 and 3 get first name, last name and
        // email, and index 0 is left untouched.
        foreach (var (index, value) in new[] { (1, "Rosalind"), (2, "Franklin"), (3, email) })
        {
            page.FindAll("input[type=text]")[index].Change(value);
        }
        page.Find("form").Submit();

        // The check goes through the admin's connection, independent of the bUnit client's state.
        var users = new UsersClient(admin, new UserEndpoints());
        var user = await WaitForUser(users, email);
        var roles = (await users.GetUser(user.Id)).Payload.AssignedRoles;
        // Exactly one role must remain, and it must be the one that was not deleted.
        Assert.Equal("Lab Reader", Assert.Single(roles).Name);
    }

    /// <summary>
    /// Polls GetUsers for the email, at most 51 times, 200 ms apart. Attempts 0 to 50 give 51
    /// queries and 50 delays, about 10 seconds in all, before giving up with an XunitException.
    /// </summary>
    private static async Task<UserItem> WaitForUser(UsersClient users, string email)
    {
        for (var attempt = 0; ; attempt++)
        {
            var user = (await users.GetUsers()).Payload.SingleOrDefault(u => u.Email == email);
            // The limit is checked before the delay, so there is no wait after the last query.
            if (user is not null || attempt == 50)
            {
                return user ?? throw new Xunit.Sdk.XunitException($"{email} was not created");
            }

            await Task.Delay(200);
        }
    }
}
