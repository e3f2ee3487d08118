/*
 * Exchanges the stored access and refresh tokens for new ones after the API rejects a token.
 * Refreshes are serialised through one static semaphore, so parallel 401s lead to a single refresh
 * call. On success the new token data goes to the authentication service's ReAuthenticate. On
 * failure the user is logged out and sent to the login redirect page with the current page as the
 * return URL.
 */
using Blazored.LocalStorage;
using Microsoft.AspNetCore.Components;
using Prirovan.DigitalLabJournal.Client.Contracts.Consumers;
using Prirovan.DigitalLabJournal.Client.Contracts.Services;
using Prirovan.DigitalLabJournal.Client.Features.Identity.Account.Commands.RefreshToken;
using Prirovan.DigitalLabJournal.CrossCutting.Enums;

namespace Prirovan.DigitalLabJournal.Client.Services;

public sealed class RefreshTokenService : IRefreshTokenService
{
    /// <summary>
    /// The semaphore is static, so every instance shares it; a second caller waits here while the
    /// first one refreshes.
    /// </summary>
    private static readonly SemaphoreSlim Semaphore = new(1, 1);

    private readonly IAccountsClient _accountsClient;
    private readonly IAuthenticationService _authenticationService;
    private readonly ILocalStorageService _localStorageService;
    private readonly NavigationManager _navigationManager;

    public RefreshTokenService(IAccountsClient accountsClient, IAuthenticationService authenticationService,
        ILocalStorageService localStorageService, NavigationManager navigationManager)
    {
        _accountsClient = accountsClient;
        _authenticationService = authenticationService;
        _localStorageService = localStorageService;
        _navigationManager = navigationManager;
    }

    public async Task<string?> TryRefreshToken(string rejectedAccessToken)
    {
        await Semaphore.WaitAsync();
        try
        {
            var accessToken = await _localStorageService.GetItemAsync<string>(nameof(AppLocalStorage.AccessToken));
            // If the stored token differs from the rejected one, another caller refreshed it while
            // this one waited. That token is returned without another refresh call.
            if (!string.IsNullOrEmpty(accessToken) && accessToken != rejectedAccessToken)
                return accessToken;

            var refreshToken = await _localStorageService.GetItemAsync<string>(nameof(AppLocalStorage.RefreshToken));
            // Missing tokens cannot be refreshed; null tells the handler to keep the original 401.
            if (string.IsNullOrEmpty(accessToken) || string.IsNullOrEmpty(refreshToken))
                return null;

            var response = await _accountsClient.RefreshToken(new RefreshTokenCommand
            {
                AccessToken = accessToken,
                RefreshToken = refreshToken
            });

            if (response.IsSuccessStatusCode && response.Payload is not null)
            {
                await _authenticationService.ReAuthenticate(response.Payload);
                return response.Payload.AccessToken;
            }

            await _authenticationService.Logout();
            // The return URL is the current path relative to the base address, escaped whole. For
            // example, journals/x?y=1 becomes journals%2Fx%3Fy%3D1.
            _navigationManager.NavigateTo(
                $"/account/loginRedirect?returnUrl={Uri.EscapeDataString(_navigationManager.ToBaseRelativePath(_navigationManager.Uri))}");
            return null;
        }
        finally
        {
            // Released in finally, so an exception from the refresh or the logout does not leave
            // later callers waiting forever.
            Semaphore.Release();
        }
    }
}
