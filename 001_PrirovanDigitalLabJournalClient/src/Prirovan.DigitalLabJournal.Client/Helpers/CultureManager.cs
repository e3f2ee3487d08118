/*
 * Stores the chosen culture name in browser local storage and applies it to the current thread
 * culture and to the default culture for new threads. SetCultureInfo saves the name, applies it
 * and then force-reloads the current page. SetCultureFromLocalStorage applies a saved name again
 * and does nothing when the stored name is missing or blank.
 */
using System.Globalization;
using Blazored.LocalStorage;
using Microsoft.AspNetCore.Components;

namespace Prirovan.DigitalLabJournal.Client.Helpers;

public sealed class CultureManager
{
    private const string CultureStorageKey = "Culture";

    private readonly ILocalStorageService _localStorageService;
    private readonly NavigationManager _navigationManager;

    public CultureManager(ILocalStorageService localStorageService, NavigationManager navigationManager)
    {
        _localStorageService = localStorageService;
        _navigationManager = navigationManager;
    }

    public async Task SetCultureInfo(CultureInfo cultureInfo, CancellationToken cancellationToken)
    {
        await _localStorageService.SetItemAsStringAsync(CultureStorageKey, cultureInfo.Name, cancellationToken);
        Apply(cultureInfo);
        // With forceLoad the browser reloads the whole app, so text that has already been rendered
        // is built again under the new culture.
        _navigationManager.NavigateTo(_navigationManager.Uri, forceLoad: true);
    }

    public async Task SetCultureFromLocalStorage()
    {
        string? cultureName = await _localStorageService.GetItemAsStringAsync(CultureStorageKey);

        if (!string.IsNullOrWhiteSpace(cultureName))
        {
            // CultureInfo's constructor throws for a name the runtime does not recognize, so a bad
            // stored value fails here.
            Apply(new CultureInfo(cultureName));
        }
    }

    private static void Apply(CultureInfo cultureInfo)
    {
        // Setting the defaults as well covers threads started later, not only the current one.
        CultureInfo.DefaultThreadCurrentCulture = cultureInfo;
        CultureInfo.DefaultThreadCurrentUICulture = cultureInfo;
        CultureInfo.CurrentCulture = cultureInfo;
        CultureInfo.CurrentUICulture = cultureInfo;
    }
}
