/*
 * Keeps the client's login state in browser local storage and tells the auth state provider when
 * it changes. Login first runs Logout to remove leftovers, then stores the access and refresh
 * tokens, passes the access token to the provider, and finally reads the must-change-password
 * claim from the provider's state to set or clear a storage flag. ReAuthenticate does the same
 * steps but skips the Logout. CheckShouldChangePassword later reads that flag back. Every call
 * casts the injected provider to AuthStateProvider, so the registered provider must be that type
 * or the cast throws.
 */
namespace Prirovan.DigitalLabJournal.Client.Services;
using Blazored.LocalStorage;
using CrossCutting.Enums;
using Prirovan.DigitalLabJournal.Application.Common.Models.Identity;
using Prirovan.DigitalLabJournal.Client.Contracts.Services;
using Prirovan.DigitalLabJournal.Client.Extensions;
using Prirovan.DigitalLabJournal.Client.Providers;

public sealed class AuthenticationService : IAuthenticationService
{
    private readonly AuthenticationStateProvider _authStateProvider;
    private readonly ILocalStorageService _localStorageService;

    public AuthenticationService(AuthenticationStateProvider authStateProvider, ILocalStorageService localStorageService)
    {
        _authStateProvider = authStateProvider;
        _localStorageService = localStorageService;
    }

    /// <summary>
    /// The claim is read only after NotifyUserAuthentication has received the new access token, so
    /// the flag comes from the provider's state after that call.
    /// </summary>
    public async Task Login(AuthResponse authResponse)
    {
        //clean up possible leftovers
        await Logout();

        await SetTokens(authResponse);
        ((AuthStateProvider)_authStateProvider).NotifyUserAuthentication(authResponse.AccessToken);
        await SetChangePasswordRequired();
    }

    /// <summary>
    /// Unlike Login, nothing is logged out or cleared first, so the provider never gets a logout
    /// notification; the tokens are simply overwritten.
    /// </summary>
    public async Task ReAuthenticate(AuthResponse authResponse)
    {
        await SetTokens(authResponse);

        ((AuthStateProvider)_authStateProvider).NotifyUserAuthentication(authResponse.AccessToken);
        await SetChangePasswordRequired();
    }

    public async Task Logout()
    {
        AuthenticationState state = await ((AuthStateProvider)_authStateProvider).GetAuthenticationStateAsync();

        // Tokens are cleared and logout is announced only for an authenticated user, but the
        // password flag below is removed in every case.
        if (state.User.Identity?.IsAuthenticated == true)
        {
            await ClearTokens();
            ((AuthStateProvider)_authStateProvider).NotifyUserLogout();
        }

        await DisableRequiredChangePassword();
    }

    /// <summary>
    /// Storage keys are the AppLocalStorage member names taken through nameof, so renaming an enum
    /// member changes the stored key.
    /// </summary>
    private async Task SetTokens(AuthResponse authResponse)
    {
        //clean up first 
        await _localStorageService.RemoveItemAsync(nameof(AppLocalStorage.AccessToken));
        await _localStorageService.RemoveItemAsync(nameof(AppLocalStorage.RefreshToken));
        await _localStorageService.SetItemAsync(nameof(AppLocalStorage.AccessToken), authResponse.AccessToken);
        await _localStorageService.SetItemAsync(nameof(AppLocalStorage.RefreshToken), authResponse.RefreshToken);
    }

    private async Task ClearTokens()
    {
        await _localStorageService.RemoveItemAsync(nameof(AppLocalStorage.AccessToken));
        await _localStorageService.RemoveItemAsync(nameof(AppLocalStorage.RefreshToken));
    }

    private async Task SetChangePasswordRequired()
    {
        AuthenticationState state = await ((AuthStateProvider)_authStateProvider).GetAuthenticationStateAsync();

        // The flag is written only when the claim parses as true. A missing claim, "False" or an
        // unparsable value such as "yes" all fall through to removing the flag.
        if (bool.TryParse(state.User.GetClaimValue(DRASALIXClaimTypes.MustChangePassword.ToString()), out bool result))
        {
            if(result)
            {
                await _localStorageService.SetItemAsync(nameof(AppLocalStorage.RequiredChangePassword), result);
                return;
            }
        }
        await DisableRequiredChangePassword();
    }

    public async Task DisableRequiredChangePassword()
    {
        await _localStorageService.RemoveItemAsync(nameof(AppLocalStorage.RequiredChangePassword));
    }

    /// <summary>
    /// An absent or unauthenticated identity returns false without reading storage, so a stale flag
    /// is ignored after logout.
    /// </summary>
    public async Task<bool> CheckShouldChangePassword()
    {
        AuthenticationState state = await ((AuthStateProvider)_authStateProvider).GetAuthenticationStateAsync();

        if (state.User.Identity == null || (state.User.Identity != null && !state.User.Identity.IsAuthenticated))
        {
            return false;
        }

        string requiredChangePasswordString = await _localStorageService.GetItemAsync<string>(nameof(AppLocalStorage.RequiredChangePassword));
        // A missing key or a value that does not parse as a bool leaves requiredChangePassword
        // false.
        bool.TryParse(requiredChangePasswordString, out bool requiredChangePassword);

        return requiredChangePassword;
    }
}
