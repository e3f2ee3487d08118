/*
 * Lets a signed-in user change their account email. On load it checks the user through the manage
 * client and reads the current email from the authentication state's claims. When the form
 * submits, the command goes to the manage client. The reply then leads to a confirmation page, a
 * fresh login, or a success message when the email did not change.
 */
using System.Security.Claims;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.Extensions.Localization;
using MudBlazor;
using Prirovan.DigitalLabJournal.Client.Components.Forms;
using Prirovan.DigitalLabJournal.Client.Contracts.Consumers;
using Prirovan.DigitalLabJournal.Client.Contracts.Managers;
using Prirovan.DigitalLabJournal.Client.Contracts.Services;
using Prirovan.DigitalLabJournal.Client.Features.Identity.Manage.Commands.ChangeEmail;
using Prirovan.DigitalLabJournal.Client.Helpers;
using Prirovan.DigitalLabJournal.Client.Providers;
using Prirovan.DigitalLabJournal.Client.Services;

namespace Prirovan.DigitalLabJournal.Client.Pages.Account.Manage;

public partial class ChangeEmail
{
    [Inject]
    private IAuthenticationService _authenticationService { get; set; } = default!;
    [Inject]
    private IManageClient _manageClient { get; set; } = default!;
    [Inject]
    private SnackbarApiExceptionProvider _snackbarApiExceptionProvider { get; set; } = default!;
    [Inject]
    private IStringLocalizer<ChangeEmail> _localizer { get; set; } = default!;

    [CascadingParameter]
    public Task<AuthenticationState> AuthenticationState { get; set; } = default!;

    private string? _email;
    private ChangeEmailCommand _changeEmailCommand = new();

    private DrasalixForm<ChangeEmailCommand>? _drasalixFormRef;

    protected override async Task OnInitializedAsync()
    {
        var response = await _manageClient.GetUser();

        if (response.IsSuccessStatusCode)
        {
            var state = await AuthenticationState;
            // Only the status of the GetUser response is used; the email shown comes from the
            // Email claim, and stays null if no such claim exists.
            _email = state.User.Claims.FirstOrDefault(c => c.Type == ClaimTypes.Email)?.Value;
        }
        else
        {
            _snackbarApiExceptionProvider.ShowErrors(response.ApiErrorResponse);
        }
    }

    private async Task Redirect(ChangeEmailResponse responseWrapper)
    {
        if (responseWrapper.RequireConfirmedAccount)
        {
            // The bool is written into the path as text, for example ".../True/{url}", and the
            // confirmation URL is added only when the flag is true.
            string url = responseWrapper.DisplayConfirmAccountLink == true
                ? $"account/manage/emailChangeConfirmation/{responseWrapper.DisplayConfirmAccountLink}/{responseWrapper.EmailConfirmationUrl}"
                : $"account/manage/emailChangeConfirmation/{responseWrapper.DisplayConfirmAccountLink}";

            // The "IgnoreConfirmation" history state travels with the navigation for the target
            // page to read.
            _navigationManager.NavigateTo(url, new NavigationOptions { HistoryEntryState = "IgnoreConfirmation" });
        }
        else
        {
            // With no confirmation required, the payload's AuthResponse is expected to be present
            // and is used to log in again.
            await _authenticationService.Login(responseWrapper.AuthResponse!);
        }
    }

    private async Task OnValidSubmitHandler()
    {
        var response = await _manageClient.ChangeEmail(_changeEmailCommand);

        if (response.IsSuccessStatusCode)
        {
            if (!response.Payload!.EmailUnchanged)
            {
                await Redirect(response.Payload);
            }
            else
            {
                _snackbar.Add(response.Payload.SuccessMessage, Severity.Success);
            }
        }
        else
        {
            // Errors go onto the form fields first and then appear as snackbar messages, so the
            // user sees both.
            _drasalixFormRef!.PopulateFormErrors(response.ApiErrorResponse!);
            _snackbarApiExceptionProvider.ShowErrors(response.ApiErrorResponse);
        }
    }
}
