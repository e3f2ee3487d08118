/*
 * Confirms a pending email change when the page is opened with userId, email and code query
 * parameters. On initialization it reads those three values, sends them together as one command
 * through the manage client, and then either moves to the confirmation page or shows the API
 * errors in a snackbar. The request runs once per component initialization and needs no user
 * input.
 */
using Microsoft.AspNetCore.Components;
using MudBlazor;
using Prirovan.DigitalLabJournal.Client.Contracts.Consumers;
using Prirovan.DigitalLabJournal.Client.Contracts.Managers;
using Prirovan.DigitalLabJournal.Client.Contracts.Services;
using Prirovan.DigitalLabJournal.Client.Features.Identity.Manage.Commands.ConfirmEmailChange;
using Prirovan.DigitalLabJournal.Client.Helpers;
using Prirovan.DigitalLabJournal.Client.Infrastructure.Extensions;
using Prirovan.DigitalLabJournal.Client.Layouts;
using Prirovan.DigitalLabJournal.Client.Providers;
using Prirovan.DigitalLabJournal.Client.Services;

namespace Prirovan.DigitalLabJournal.Client.Pages.Account.Manage;

[Layout(typeof(AccountLayout))]
[Route("/account/manage/ConfirmEmailChange")]
public class ConfirmEmailChange : ComponentBase
{
    /// <summary>
    /// These fields receive the raw query-string values, filled by reference during initialization.
    /// </summary>
    private string? _userId;
    private string? _email;
    private string? _code;

    [Inject]
    private IManageClient _manageClient { get; set; } = null!;
    
    [Inject]
    private SnackbarApiExceptionProvider _snackbarApiExceptionProvider { get; set; } = null!;
    
    [Inject]
    private NavigationHistory _navigationHistory { get; set; } = null!;
    
    [Inject]
    NavigationManager _navigationManager { get; set; } = null!;

    [Inject]
    ISnackbar _snackbar { get; set; } = null!;

    [Inject]
    IDialogService _dialogService { get; set; } = null!;

    [Inject]
    IBreadcrumbService _breadcrumbService { get; set; } = null!;

    [Inject]
    private ClientNavigationUrls _clientUrls { get; set; } = null!;
    
    [Inject]
    IAppStateManager _appStateManager { get; set; } = null!;
    
    ConfirmEmailChangeCommand _confirmEmailChangeCommand = new();


    /// <summary>
    /// Performs load operations
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        _navigationManager.TryGetQueryString("userId", ref _userId);
        _navigationManager.TryGetQueryString("email", ref _email);
        _navigationManager.TryGetQueryString("code", ref _code);

        // The command is rebuilt after parsing so that it carries the values just read, not the
        // empty instance created by the field initializer.
        _confirmEmailChangeCommand = new ConfirmEmailChangeCommand
        {
            Code = _code,
            UserId = _userId,
            Email = _email
        };
        var registerResult = await _manageClient.ConfirmEmailChange(_confirmEmailChangeCommand);
        if (registerResult.IsSuccessStatusCode)
        {
            // The false arguments keep client-side routing and push a new history entry rather
            // than replacing the current one.
            _navigationManager.NavigateTo("account/manage/emailChangeConfirmed", false, false);
        }
        else
        {
            // On failure the user stays on this page and sees the errors returned by the API.
            _snackbarApiExceptionProvider.ShowErrors(registerResult.ApiErrorResponse);
        }
    }
}
