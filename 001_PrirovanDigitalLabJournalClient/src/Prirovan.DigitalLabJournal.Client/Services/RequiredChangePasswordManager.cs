/*
 * Forces a password change when the authentication service reports that one is required. It opens
 * the change-password dialog without a close button and without dismissal by backdrop click. When
 * the dialog finishes without being cancelled, it clears the requirement.
 */
using MudBlazor;
using Prirovan.DigitalLabJournal.Client.Contracts.Services;
using Prirovan.DigitalLabJournal.Client.Extensions;
using Prirovan.DigitalLabJournal.Client.Pages.Account.Manage;

namespace Prirovan.DigitalLabJournal.Client.Services;

public sealed class RequiredChangePasswordManager
{
    private readonly IAuthenticationService _authenticationService;
    private readonly IDialogService _dialogService;

    public RequiredChangePasswordManager(IAuthenticationService authenticationService, IDialogService dialogService)
    {
        _authenticationService = authenticationService;
        _dialogService = dialogService;
    }

    public async Task HandleChangePassword()
    {
        if (!await _authenticationService.CheckShouldChangePassword())
            return;

        var options = _dialogService.GetDefaultDialogOption();
        options.CloseButton = false;
        options.BackdropClick = false;

        var dialog = await _dialogService.ShowAsync<ChangePasswordDilaog>(string.Empty, options);
        var result = await dialog.Result;

        // A cancelled or null result leaves the requirement in place, so the next call opens the
        // dialog again.
        if (result is { Canceled: false })
            await _authenticationService.DisableRequiredChangePassword();
    }
}
