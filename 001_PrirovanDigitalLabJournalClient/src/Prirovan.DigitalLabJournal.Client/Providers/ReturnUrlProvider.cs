/*
 * Keeps a return URL in local storage under a fixed key. Reading falls back to "journals" when
 * nothing is stored or the stored value is blank.
 */
using Blazored.LocalStorage;
using Prirovan.DigitalLabJournal.Client.Contracts.Providers;

namespace Prirovan.DigitalLabJournal.Client.Providers;

public sealed class ReturnUrlProvider : IReturnUrlProvider
{
    private const string ReturnUrlKey = "ReturnUrl";

    private readonly ILocalStorageService _localStorageService;

    public ReturnUrlProvider(ILocalStorageService localStorageService)
    {
        _localStorageService = localStorageService;
    }

    public async Task<string> GetReturnUrl()
    {
        var returnUrl = await _localStorageService.GetItemAsync<string>(ReturnUrlKey);
        return string.IsNullOrWhiteSpace(returnUrl) ? "journals" : returnUrl;
    }

    public async Task SetReturnUrl(string returnUrl) => await _localStorageService.SetItemAsync(ReturnUrlKey, returnUrl);

    /// <summary>
    /// Once the key is removed, the next read returns the fallback again.
    /// </summary>
    public async Task RemoveReturnUrl() => await _localStorageService.RemoveItemAsync(ReturnUrlKey);
}
