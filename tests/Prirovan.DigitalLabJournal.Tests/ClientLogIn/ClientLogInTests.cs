/*
 * All tests share one ServerFactory through the class fixture, except the refresh test, which
 * starts its own server with a three-second access-token lifetime. Each test builds a fresh
 * ClientContext, so its storage starts empty and no one is logged in. LogIn posts credentials and,
 * on success, hands the tokens to AuthenticationService. User and Storage read back the resulting
 * principal and the stored tokens. The pin and pattern set here change the admin on the shared
 * server and stay for later tests in the class.
 */
using System.Net;
using System.Security.Claims;
using Blazored.LocalStorage;
using Bunit;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.Extensions.DependencyInjection;
using Prirovan.DigitalLabJournal.Application.Common.Models.Identity;
using Prirovan.DigitalLabJournal.Application.Departments;
using Prirovan.DigitalLabJournal.Application.Enums;
using Prirovan.DigitalLabJournal.Application.Features.Account.Commands.Login;
using Prirovan.DigitalLabJournal.Application.Features.Account.Manage.Commands.ChangePasswordPattern;
using Prirovan.DigitalLabJournal.Application.Features.Account.Manage.Commands.ChangePasswordPin;
using Prirovan.DigitalLabJournal.Client.Contracts.Consumers;
using Prirovan.DigitalLabJournal.Client.Contracts.Services;
using Prirovan.DigitalLabJournal.Client.Extensions;
using Prirovan.DigitalLabJournal.Client.Features.Identity.Account.Commands.RefreshToken;
using Prirovan.DigitalLabJournal.Client.Infrastructure.Abstractions.Api;
using Prirovan.DigitalLabJournal.Client.Pages.Account;
using Prirovan.DigitalLabJournal.CrossCutting.Endpoints;
using Prirovan.DigitalLabJournal.CrossCutting.Enums;
using Prirovan.DigitalLabJournal.CrossCutting.Helpers;
using Prirovan.DigitalLabJournal.Tests.Server;

namespace Prirovan.DigitalLabJournal.Tests.ClientLogIn;

// The client's log-in as its login page and interceptor run it: AccountsClient, AuthenticationService, the "DefaultClient".
public sealed class ClientLogInTests : IClassFixture<ServerFactory>
{
    private readonly ServerFactory _server;

    public ClientLogInTests(ServerFactory server) => _server = server;

    [Fact]
    public async Task Login_by_password_authenticates_with_the_claims_the_client_reads()
    {
        await using var client = new ClientContext(_server);

        var tokens = await LogIn(client, ServerFactory.AdminPassword);

        var user = await User(client);
        Assert.True(user.Identity!.IsAuthenticated);
        Assert.Equal(ServerFactory.AdminEmail, user.FindFirst(ClaimTypes.Email)?.Value);
        // The department id claim must be present and parse as a Guid.
        Assert.True(Guid.TryParse(user.GetClaimValue(DRASALIXClaimTypes.DepartmentId.ToString()), out _));
        // Both lists are ordered before comparing, so the admin's permission claims must match
        // every permission PermissionHelper lists, in any order.
        Assert.Equal(new PermissionHelper().GetPermissions().Order(), user.FindAll("permissions").Select(c => c.Value).Order());
        Assert.False(await client.Services.GetRequiredService<IAuthenticationService>().CheckShouldChangePassword());
        // The refresh token kept in local storage must be the one the server returned.
        Assert.Equal(tokens!.RefreshToken, await Storage(client, AppLocalStorage.RefreshToken));
    }

    [Fact]
    public async Task Login_by_pin_after_setting_the_pin()
    {
        await using var client = new ClientContext(_server);
        // Before a pin is set, a pin login fails and LogIn gives null.
        Assert.Null(await LogIn(client, "4711", LoginType.LoginByPin));

        await LogIn(client, ServerFactory.AdminPassword);
        // Posted through the same client while logged in by password; the current password is
        // required alongside the new pin and its confirmation.
        var changed = await client.Services.GetRequiredService<IApiService>().Post<ChangePasswordPinCommand, ChangePasswordPinResponse>(
            new ManageEndpoints().ChangePasswordPin(),
            new ChangePasswordPinCommand { CurrentPassword = ServerFactory.AdminPassword, PasswordPin = "4711", ConfirmPasswordPin = "4711" });
        Assert.True(changed.IsSuccessStatusCode);
        // Logging out first means the pin login below starts from an anonymous state.
        await client.Services.GetRequiredService<IAuthenticationService>().Logout();

        Assert.NotNull(await LogIn(client, "4711", LoginType.LoginByPin));
        Assert.True((await User(client)).Identity!.IsAuthenticated);
    }

    [Fact]
    public async Task Login_by_pattern_after_setting_the_pattern()
    {
        await using var client = new ClientContext(_server);
        await LogIn(client, ServerFactory.AdminPassword);
        var changed = await client.Services.GetRequiredService<IApiService>().Post<ChangePasswordPatternCommand, ChangePasswordPatternResponse>(
            new ManageEndpoints().ChangePasswordPattern(),
            new ChangePasswordPatternCommand { CurrentPassword = ServerFactory.AdminPassword, PasswordPattern = "14753", ConfirmPasswordPattern = "14753" });
        Assert.True(changed.IsSuccessStatusCode);
        await client.Services.GetRequiredService<IAuthenticationService>().Logout();

        // "14758" differs from the set pattern "14753" only in its last digit, and is refused.
        Assert.Null(await LogIn(client, "14758", LoginType.LoginByPattern));
        Assert.NotNull(await LogIn(client, "14753", LoginType.LoginByPattern));
        Assert.True((await User(client)).Identity!.IsAuthenticated);
    }

    [Fact]
    public async Task Wrong_password_shows_the_error_on_the_login_forms_password_field()
    {
        await using var client = new ClientContext(_server);
        var page = client.Render<Login>();

        page.Find("input[type=email]").Change(ServerFactory.AdminEmail);
        page.Find("input[type=password]").Change("wrong-password");
        page.Find("form").Submit();

        // Waits up to 10 seconds for the server's answer to flag the password field as invalid.
        page.WaitForAssertion(() => Assert.Equal("true", page.Find("input[type=password]").GetAttribute("aria-invalid")), TimeSpan.FromSeconds(10));
        // Only the password field is flagged; the email field stays valid.
        Assert.Equal("false", page.Find("input[type=email]").GetAttribute("aria-invalid"));
        Assert.NotEmpty(page.Find(".mud-input-helper-text.mud-input-error").TextContent.Trim());
        Assert.False((await User(client)).Identity!.IsAuthenticated);
    }

    [Fact]
    public async Task An_expired_access_token_is_refreshed_by_the_interceptor()
    {
        // A server of its own, so the short token lifetime affects no other test; it is disposed
        // when the test ends.
        await using var server = new ServerFactory { AccessTokenLifetime = TimeSpan.FromSeconds(3) };
        await using var client = new ClientContext(server);
        var tokens = (await LogIn(client, ServerFactory.AdminPassword))!;
        // 3.5 seconds passes the 3-second lifetime by half a second, so the stored access token
        // has expired before the next request.
        await Task.Delay(TimeSpan.FromSeconds(3.5));

        var departments = await client.Services.GetRequiredService<IApiService>()
            .Get<List<DepartmentResponse>>(new DepartmentEndpoints().GetAll(includeUsers: false));

        // The call succeeds with an expired stored token, and the stored access token changes
        // below, so the interceptor must have obtained new tokens.
        Assert.True(departments.IsSuccessStatusCode);
        Assert.NotEqual(tokens.AccessToken, await Storage(client, AppLocalStorage.AccessToken));
        var reused = await client.Services.GetRequiredService<IAccountsClient>().RefreshToken(
            new RefreshTokenCommand { AccessToken = tokens.AccessToken, RefreshToken = tokens.RefreshToken });
        // Sending the first token pair again gives 401: after a refresh, the server no longer
        // accepts the old refresh token.
        Assert.Equal(HttpStatusCode.Unauthorized, reused.StatusCode);
    }

    [Fact]
    public async Task Logout_clears_the_tokens_and_leaves_the_user_anonymous()
    {
        await using var client = new ClientContext(_server);
        await LogIn(client, ServerFactory.AdminPassword);

        await client.Services.GetRequiredService<IAuthenticationService>().Logout();

        Assert.False((await User(client)).Identity!.IsAuthenticated);
        // Storage gives null for a removed key, so both tokens must be gone from local storage.
        Assert.Null(await Storage(client, AppLocalStorage.AccessToken));
        Assert.Null(await Storage(client, AppLocalStorage.RefreshToken));
    }

    /// <summary>
    /// Posts the admin's email with the given secret and login type, passing a do-nothing callback.
    /// A null response counts as a failed login and returns null before AuthenticationService is
    /// touched. Otherwise the tokens go to AuthenticationService.Login, whose effect the tests read
    /// back through User and Storage, and are returned.
    /// </summary>
    private static async Task<AuthResponse?> LogIn(ClientContext client, string password, LoginType loginType = LoginType.LoginByPassword)
    {
        var response = await client.Services.GetRequiredService<IAccountsClient>().Login(
            new LoginCommand { Email = ServerFactory.AdminEmail, Password = password, LoginType = loginType }, _ => { });
        if (response is null)
        {
            return null;
        }

        await client.Services.GetRequiredService<IAuthenticationService>().Login(response.Payload.AuthResponse);
        return response.Payload.AuthResponse;
    }

    /// <summary>
    /// The principal the client's authentication state provider currently reports.
    /// </summary>
    private static async Task<ClaimsPrincipal> User(ClientContext client) =>
        (await client.Services.GetRequiredService<AuthenticationStateProvider>().GetAuthenticationStateAsync()).User;

    /// <summary>
    /// Keys are the enum member names, so AppLocalStorage.RefreshToken is read under
    /// "RefreshToken".
    /// </summary>
    private static Task<string?> Storage(ClientContext client, AppLocalStorage key) =>
        client.Services.GetRequiredService<ILocalStorageService>().GetItemAsync<string>(key.ToString()).AsTask();
}
