/*
 * Serves as a redirect hop at /autoredirect. As soon as it initializes, it navigates to the
 * returnUrl query value if that resolves to the app's own scheme and host, and otherwise to "/".
 * It renders no markup of its own. The navigation attaches "IgnoreConfirmation" as the state of
 * the new history entry.
 */
using System.ComponentModel.DataAnnotations;
using System.Net.Http.Headers;
using Microsoft.AspNetCore.Components;

using MudBlazor;
using Prirovan.DigitalLabJournal.Client.Contracts.Managers;
using Prirovan.DigitalLabJournal.Client.Contracts.Services;
using Prirovan.DigitalLabJournal.Client.Helpers;
using Prirovan.DigitalLabJournal.Client.Services;

namespace Prirovan.DigitalLabJournal.Client.Pages;

[Route("/autoredirect")]
public class RedirectPage : ComponentBase
{
    #region Injected Services

    [Inject]
    private NavigationHistory _navigationHistory { get; set; } = default!;

    [Inject]
    private NavigationManager _navigationManager { get; set; } = default!;

    [Inject]
    private ISnackbar _snackbar { get; set; } = default!;

    [Inject]
    private IDialogService _dialogService { get; set; } = default!;

    [Inject]
    private IBreadcrumbService _breadcrumbService { get; set; } = default!;

    [Inject]
    private ClientNavigationUrls _clientUrls { get; set; } = default!;

    [Inject]
    private IAppStateManager _appStateManager { get; set; } = default!;

    #endregion

    #region Parameters

    /// <summary>
    /// Bound from the returnUrl query string and null when absent, which IsLocalUrl turns into the
    /// "/" fallback.
    /// </summary>
    [Parameter]
    [SupplyParameterFromQuery(Name = "returnUrl")]
    public string ReturnUrl { get; set; }

    #endregion
    
    #region Protected Methods

    protected override void OnInitialized()
    {
        base.OnInitialized();
        // Navigating inside OnInitialized leaves the page during its first lifecycle pass.
        // HistoryEntryState stores the string on the new history entry, where location-changing
        // handlers can read it.
        _navigationManager.NavigateTo(IsLocalUrl(ReturnUrl) ? ReturnUrl : "/",
                                      new NavigationOptions
                                      {
                                          HistoryEntryState = "IgnoreConfirmation"
                                      });
    }

    /// <summary>
    /// Resolves url against BaseUri and requires the same scheme and authority, just like the check
    /// on OfflinePage. Relative paths pass, while other hosts fail, including protocol-relative
    /// ones.
    /// </summary>
    private bool IsLocalUrl(string url)
    {
        if (string.IsNullOrEmpty(url))
            return false;
        var baseUri = new Uri(_navigationManager.BaseUri);
        if (!Uri.TryCreate(baseUri, url, out var absolute))
            return false;
        return string.Equals(absolute.Scheme, baseUri.Scheme, StringComparison.OrdinalIgnoreCase)
               && string.Equals(absolute.Authority, baseUri.Authority, StringComparison.OrdinalIgnoreCase);
    }
    #endregion
}
