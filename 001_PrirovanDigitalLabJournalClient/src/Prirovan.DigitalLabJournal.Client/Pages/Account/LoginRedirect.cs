/*
 * Handles a redirect after a session has expired. It may save the requested return URL through the
 * return-URL provider, shows a localized warning snackbar and sends the user to the login page.
 * The login page later reads that URL and then removes it.
 */
using System;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Localization;
using MudBlazor;
using Prirovan.DigitalLabJournal.Client.Contracts.Managers;
using Prirovan.DigitalLabJournal.Client.Contracts.Providers;
using Prirovan.DigitalLabJournal.Client.Contracts.Services;
using Prirovan.DigitalLabJournal.Client.Helpers;
using Prirovan.DigitalLabJournal.Client.Services;

namespace Prirovan.DigitalLabJournal.Client.Pages.Account {
    [Route("/account/loginRedirect")]
    public class LoginRedirect : ComponentBase {
        [Inject] private IStringLocalizer<LoginRedirect> _localizer { get; set; }
        [Inject] private IReturnUrlProvider _returnUrlProvider { get; set; }
        [Inject] private NavigationHistory _navigationHistory { get; set; }
        [Inject] private NavigationManager _navigationManager { get; set; }
        [Inject] private ISnackbar _snackbar { get; set; }
        [Inject] private IDialogService _dialogService { get; set; }
        [Inject] private IBreadcrumbService _breadcrumbService { get; set; }
        [Inject] private ClientNavigationUrls _clientUrls { get; set; }
        [Inject] private IAppStateManager _appStateManager { get; set; }

        [Parameter] [SupplyParameterFromQuery(Name = "returnUrl")] public string? ReturnUrl { get; set; }

        protected override async Task OnInitializedAsync() {
            // A return URL is saved only if it is not blank and is not a substring of the login
            // page URL. For example, "/account/Login" itself is skipped, so a later successful
            // login does not loop back to the login page.
            if (!String.IsNullOrWhiteSpace(ReturnUrl) && !_clientUrls.LoginPage().ToString().Contains(ReturnUrl)) {
                await _returnUrlProvider.SetReturnUrl(ReturnUrl);
            }

            // The warning stays visible for 6000 ms, which is six seconds.
            _snackbar.Add(_localizer["Your session has expired. Please log in again to continue."], Severity.Warning,
                options => { options.VisibleStateDuration = 6000; });

            // forceLoad is false, so navigation stays inside the running client app and does not
            // reload the page.
            _navigationManager.NavigateTo(_clientUrls.LoginPage(), false);

            await base.OnInitializedAsync();
        }
    }
}
