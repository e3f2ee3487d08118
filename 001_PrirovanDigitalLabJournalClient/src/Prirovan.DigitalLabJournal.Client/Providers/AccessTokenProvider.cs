/*
 * Reads the access token from browser local storage under the name of the AccessToken enum member.
 * It yields null when nothing is stored under that key.
 */
using Blazored.LocalStorage;
using Prirovan.DigitalLabJournal.Client.Contracts.Providers;
using Prirovan.DigitalLabJournal.CrossCutting.Enums;

namespace Prirovan.DigitalLabJournal.Client.Providers;

public sealed class AccessTokenProvider : IAccessTokenProvider
{
    private readonly ILocalStorageService _localStorageService;

    public AccessTokenProvider(ILocalStorageService localStorageService)
    {
        _localStorageService = localStorageService;
    }

    public async Task<string?> GetAccessToken() =>
        await _localStorageService.GetItemAsync<string>(nameof(AppLocalStorage.AccessToken));
}
