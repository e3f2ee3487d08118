/*
 * Records every visited URL in synchronous local storage and offers a back navigation that skips
 * transient pages. The constructor subscribes to LocationChanged, which appends each new location,
 * and Dispose removes that subscription. GoBack walks the stored list from newest to oldest. It
 * drops the current page and any entry matching the blacklist of autoredirect and add, edit or
 * delete routes, then navigates to the first entry that remains, or to the app root when none
 * remains.
 */
namespace Prirovan.DigitalLabJournal.Client.Services;

using Blazored.LocalStorage;
using Microsoft.AspNetCore.Components.Routing;
using System.Text.RegularExpressions;

public sealed class NavigationHistory : IDisposable
{
    private readonly NavigationManager _navigationManager;
    private readonly ISyncLocalStorageService _localStorageService;
    /// <summary>
    /// FreeUpSpace drops the oldest entry before an append once the count reaches this value. For
    /// example, 10 entries become 9 and then 10 again, so the stored list never grows past 10
    /// through this path.
    /// </summary>
    private readonly int _navigationHistoryCount = 10;
    private readonly List<string> _locationBlackListPatterns = new List<string>();

    public NavigationHistory(NavigationManager navigationManager, ISyncLocalStorageService localStorageService)
    {
        _localStorageService = localStorageService;
        _navigationManager = navigationManager;
        _navigationManager.LocationChanged += OnLocationChanged;
        ConfigureBlackList();
    }

    /// <summary>
    /// The patterns are unanchored and matched anywhere in the URL. The greedy (.+) can span
    /// slashes, so "/journals/5/versions/2/edit" matches both the versioning edit pattern and the
    /// plain journal edit pattern.
    /// </summary>
    void ConfigureBlackList()
    {
        // auto redirect from deeplink
        _locationBlackListPatterns.Add(@"[\/]autoredirect");

        // journals - versioning
        _locationBlackListPatterns.Add(@"[\/]journals[\/](.+)[\/]versions[\/]add");
        _locationBlackListPatterns.Add(@"[\/]journals[\/](.+)[\/]versions[\/](.+)[\/]delete");
        _locationBlackListPatterns.Add(@"[\/]journals[\/](.+)[\/]versions[\/](.+)[\/]edit");

        // journals - non versioning operations
        _locationBlackListPatterns.Add(@"[\/]journals[\/]add");
        _locationBlackListPatterns.Add(@"[\/]journals[\/](.+)[\/]delete");
        _locationBlackListPatterns.Add(@"[\/]journals[\/](.+)[\/]edit");
    }

    void OnLocationChanged(object sender, LocationChangedEventArgs e)
    {
        List<string> navigationHistory = _localStorageService.GetItem<List<string>>(nameof(AppLocalStorage.NavigationHistory));

        if (navigationHistory == null)
        {
            var history = new List<string> { e.Location };
            _localStorageService.SetItem(nameof(AppLocalStorage.NavigationHistory), history);
            return;
        }

        // A location equal to the last stored entry is not appended again, so repeated events for
        // the same URL add nothing.
        if (navigationHistory.LastOrDefault() != e.Location)
        {
            FreeUpSpace(navigationHistory);
            navigationHistory.Add(e.Location);
            _localStorageService.SetItem(nameof(AppLocalStorage.NavigationHistory), navigationHistory);
        }
    }

    public void GoBack()
    {
        List<string> navigationHistory = _localStorageService.GetItem<List<string>>(nameof(AppLocalStorage.NavigationHistory));

        // NavigateTo with an empty string resolves against the base URI, which sends the user to
        // the app root.
        if (navigationHistory == null || navigationHistory.Count <= 0)
        {
            _navigationManager.NavigateTo(string.Empty);
            return;
        }

        string currentLocation = _navigationManager.Uri;

        // interate in history from the last to first entry
        for (int i = navigationHistory.Count - 1; i >= 0; i--)
        {
            string location = navigationHistory[i];

            // current navigation location or is blacklisted, remove and try next
            if (currentLocation == location || _locationBlackListPatterns.Any(pattern => Regex.IsMatch(location, pattern)))
            {
                navigationHistory.RemoveAt(i);
            }
            else
            {
                // navigatable entry found, navigate
                _localStorageService.SetItem(nameof(AppLocalStorage.NavigationHistory), navigationHistory);
                _navigationManager.NavigateTo(location);
                return;
            }

            // last item in history fallback navigate to index
            if (i == 0)
            {
                _localStorageService.SetItem(nameof(AppLocalStorage.NavigationHistory), navigationHistory);
                _navigationManager.NavigateTo(string.Empty);
                return;
            }
        }
    }

    void FreeUpSpace(List<string> navigationHistory)
    {
        if (navigationHistory.Count >= _navigationHistoryCount)
        {
            navigationHistory.RemoveAt(0);
        }
    }

    public void Dispose()
    {
        // Without this unsubscription the NavigationManager would keep the instance alive and keep
        // writing history.
        _navigationManager.LocationChanged -= OnLocationChanged;
    }
}
