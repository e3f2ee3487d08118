/*
 * Confirms a user's email from a link: the page reads "code" and "username" from the query string
 * and sends them to the accounts client as a confirm command when it initializes. If the response
 * succeeds, the payload is shown as a success snackbar and the browser goes to the email-confirmed
 * page for the same user. Otherwise the API error response is handed to the snackbar error
 * provider.
 */
using Microsoft.AspNetCore.Components;
using MudBlazor;
using Prirovan.DigitalLabJournal.Client.Contracts.Consumers;
using Prirovan.DigitalLabJournal.Client.Contracts.Managers;
using Prirovan.DigitalLabJournal.Client.Contracts.Services;
using Prirovan.DigitalLabJournal.Client.Features.Identity.Account.Commands.ConfirmEmail;
using Prirovan.DigitalLabJournal.Client.Helpers;
using Prirovan.DigitalLabJournal.Client.Infrastructure.Extensions;
using Prirovan.DigitalLabJournal.Client.Providers;
using Prirovan.DigitalLabJournal.Client.Services;
using Prirovan.DigitalLabJournal.CrossCutting;

namespace Prirovan.DigitalLabJournal.Client.Pages.Account
{
    [Route("/account/ConfirmEmail")]
    [Layout(typeof(Layouts.AccountLayout))]
    public class ConfirmEmail : ComponentBase
    {
        private string _code;
        private string _userName;
        [Inject] private IAccountsClient _accountsClient { get; set; }
        [Inject] private SnackbarApiExceptionProvider _snackbarApiExceptionProvider { get; set; }
        [Inject] private NavigationHistory _navigationHistory { get; set; }
        [Inject] private NavigationManager _navigationManager { get; set; }
        [Inject] private ISnackbar _snackbar { get; set; }
        [Inject] private IDialogService _dialogService { get; set; }
        [Inject] private IBreadcrumbService _breadcrumbService { get; set; }
        [Inject] private ClientNavigationUrls _clientUrls { get; set; }
        [Inject] private IAppStateManager _appStateManager { get; set; }

        private ConfirmEmailCommand _confirmEmailCommand = new ConfirmEmailCommand();

        protected override async Task OnInitializedAsync()
        {
            // The results of both lookups are ignored, so the command is sent with whatever values
            // these calls leave in the fields.
            _navigationManager.TryGetQueryString<string>("code", out _code);
            _navigationManager.TryGetQueryString<string>("username", out _userName);

            _confirmEmailCommand = new()
            {
                Code = _code,
                UserName = _userName
            };

            // Called from OnInitializedAsync, so the request goes out each time the component
            // initializes, before any user action.
            var response = await _accountsClient.ConfirmEmail(_confirmEmailCommand);
            if (response.IsSuccessStatusCode)
            {
                // The server's payload text is the success message, shown as it is.
                _snackbar.Add(response.Payload, Severity.Success);
                // The username is passed on so the confirmed page can pre-fill the sign-in link
                // with it.
                _navigationManager.NavigateTo(_clientUrls.EmailConfirmed(_userName));
            }
            else
            {
                // On failure the page stays where it is, and only the error snackbars tell the
                // user.
                _snackbarApiExceptionProvider.ShowErrors(response.ApiErrorResponse);
            }
        }
    }
}
