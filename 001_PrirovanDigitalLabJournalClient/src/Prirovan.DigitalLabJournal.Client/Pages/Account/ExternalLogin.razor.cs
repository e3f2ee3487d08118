/*
 * Completes a sign-in through an external provider, then returns the user to the page saved before
 * it began. While the message and loader are shown, OnInitializedAsync checks the current
 * authentication state. An unauthenticated user is registered through the accounts client and, on
 * success, signed in with the returned AuthResponse. Whatever the outcome, the stored return URL
 * is read, cleared and navigated to. The app overlay is shown during this work and hidden before
 * leaving.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Localization;
using Prirovan.DigitalLabJournal.Application.Features.Account.Commands.Login;
using Prirovan.DigitalLabJournal.Client.Contracts.Consumers;
using Prirovan.DigitalLabJournal.Client.Contracts.Managers;
using Prirovan.DigitalLabJournal.Client.Contracts.Providers;
using Prirovan.DigitalLabJournal.Client.Contracts.Services;
using Prirovan.DigitalLabJournal.Client.Helpers;
using Prirovan.DigitalLabJournal.Client.Infrastructure.Extensions;
using Prirovan.DigitalLabJournal.Client.Providers;
using Prirovan.DigitalLabJournal.Client.Services;
using Prirovan.DigitalLabJournal.Client.Shared;
using Prirovan.DigitalLabJournal.CrossCutting;
using MudBlazor;

namespace Prirovan.DigitalLabJournal.Client.Pages.Account
{
    [Route("/account/ExternalLogin")]
    public class ExternalLogin : ComponentBase
    {
        [Inject] private AuthenticationStateProvider _authStateProvider { get; set; }
        [Inject] private SnackbarApiExceptionProvider _snackbarApiExceptionProvider { get; set; }
        [Inject] private IAccountsClient _accountsClient { get; set; }
        [Inject] private IReturnUrlProvider _returnUrlProvider { get; set; }
        [Inject] private IAuthenticationService _authenticationService { get; set; }
        [Inject] private IStringLocalizer<ExternalLogin> _localizer { get; set; }
        [Inject] private NavigationHistory _navigationHistory { get; set; }
        [Inject] private NavigationManager _navigationManager { get; set; }
        [Inject] private ISnackbar _snackbar { get; set; }
        [Inject] private IDialogService _dialogService { get; set; }
        [Inject] private IBreadcrumbService _breadcrumbService { get; set; }
        [Inject] private ClientNavigationUrls _clientUrls { get; set; }
        [Inject] private IAppStateManager _appStateManager { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudChip<string>>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(content =>
                content.AddContent(2, _localizer["Please wait while we securely authenticate your credentials and sign you into our app."].Value)));
            builder.CloseComponent();
            builder.AddMarkupContent(3, "\r\n");
            builder.OpenComponent<PageLoader>(4);
            builder.CloseComponent();
        }

        protected override async Task OnInitializedAsync()
        {
            // The overlay is shown before any awaited call and hidden again before navigating
            // away.
            _appStateManager.OverlayVisible = true;
            var authState = await _authStateProvider.GetAuthenticationStateAsync();
            // A null Identity throws. An already authenticated user skips registration and goes
            // straight to the return URL.
            if (!(authState.User.Identity ?? throw new ArgumentNullException("User")).IsAuthenticated)
            {
                // On failure the API errors are shown, but the method still continues to the
                // redirect below.
                var loginResult = await _accountsClient.RegisterExternalLogin();
                if (loginResult.IsSuccessStatusCode)
                {
                    await _authenticationService.Login(loginResult.Payload.AuthResponse);
                }
                else
                {
                    _snackbarApiExceptionProvider.ShowErrors(loginResult.ApiErrorResponse);
                }

                _appStateManager.OverlayVisible = false;
            }

            // The saved URL is removed right after reading, so a later visit does not pick up the
            // same URL.
            var returnUrl = await _returnUrlProvider.GetReturnUrl();
            await _returnUrlProvider.RemoveReturnUrl();
            // Hides the overlay for the path where the user was already authenticated and the
            // branch above was skipped.
            _appStateManager.OverlayVisible = false;
            _navigationManager.NavigateTo(returnUrl);
        }
    }
}
