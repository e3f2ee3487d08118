/*
 * Shows a MudBlazor dialog that warns the user about resetting two-factor recovery codes and, when
 * confirmed, asks the manage client to generate new ones. When the dialog opens, it queries the
 * user's two-factor state; if two-factor is off, the returned status message appears as a warning.
 * The Generate button calls the server. On success the dialog closes with a "success" result, a
 * snackbar shows the server's message, and a second dialog lists the new codes. Callers open the
 * dialog through the static Create methods, which await its result and return that result's string
 * data, or null.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using MudBlazor;
using Prirovan.DigitalLabJournal.Client.Contracts.Consumers;
using Prirovan.DigitalLabJournal.Client.Contracts.Managers;
using Prirovan.DigitalLabJournal.Client.Contracts.Services;
using Prirovan.DigitalLabJournal.Client.Extensions;
using Prirovan.DigitalLabJournal.Client.Features.Identity.Manage.Queries.CheckUser2FaState;
using Prirovan.DigitalLabJournal.Client.Features.Identity.Manage.Queries.GenerateRecoveryCodes;
using Prirovan.DigitalLabJournal.Client.Helpers;
using Prirovan.DigitalLabJournal.Client.Providers;
using Prirovan.DigitalLabJournal.Client.Services;

namespace Prirovan.DigitalLabJournal.Client.Pages.Account.Manage;

public class GenerateRecoveryCodesDialog : ComponentBase
{
    /// <summary>
    /// SVG path markup handed to MudIcon.Icon as an inline icon in the title bar.
    /// </summary>
    private const string SettingsIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M12 10c-1.1 0-2 .9-2 2s.9 2 2 2 2-.9 2-2-.9-2-2-2zm7-7H5c-1.11 0-2 .9-2 2v14c0 1.1.89 2 2 2h14c1.11 0 2-.9 2-2V5c0-1.1-.89-2-2-2zm-1.75 9c0 .23-.02.46-.05.68l1.48 1.16c.13.11.17.3.08.45l-1.4 2.42c-.09.15-.27.21-.43.15l-1.74-.7c-.36.28-.76.51-1.18.69l-.26 1.85c-.03.17-.18.3-.35.3h-2.8c-.17 0-.32-.13-.35-.29l-.26-1.85c-.43-.18-.82-.41-1.18-.69l-1.74.7c-.16.06-.34 0-.43-.15l-1.4-2.42c-.09-.15-.05-.34.08-.45l1.48-1.16c-.03-.23-.05-.46-.05-.69 0-.23.02-.46.05-.68l-1.48-1.16c-.13-.11-.17-.3-.08-.45l1.4-2.42c.09-.15.27-.21.43-.15l1.74.7c.36-.28.76-.51 1.18-.69l.26-1.85c.03-.17.18-.3.35-.3h2.8c.17 0 .32.13.35.29l.26 1.85c.43.18.82.41 1.18.69l1.74-.7c.16-.06.34 0 .43.15l1.4 2.42c.09.15.05.34-.08.45l-1.48 1.16c.03.23.05.46.05.69z\"/>";

    /// <summary>
    /// Cascaded by MudBlazor to the dialog's content; Close, Cancel and the result seen by Create
    /// all go through this instance.
    /// </summary>
    [CascadingParameter] MudDialogInstance _mudDialog { get; set; }
    [Inject] private IManageClient _manageClient { get; set; }
    [Inject] SnackbarApiExceptionProvider _snackbarApiExceptionProvider { get; set; }
    [Inject] private IStringLocalizer<GenerateRecoveryCodesDialog> _localizer { get; set; }
    [Inject] private NavigationHistory _navigationHistory { get; set; }
    [Inject] private NavigationManager _navigationManager { get; set; }
    [Inject] private ISnackbar _snackbar { get; set; }
    [Inject] private IDialogService _dialogService { get; set; }
    [Inject] private IBreadcrumbService _breadcrumbService { get; set; }
    [Inject] ClientNavigationUrls _clientUrls { get; set; }
    [Inject] private IAppStateManager _appStateManager { get; set; }

    /// <summary>
    /// Starts true so that the disabled-two-factor warning stays hidden until OnInitializedAsync
    /// reports otherwise.
    /// </summary>
    private bool _isTwoFactorEnabled = true;
    /// <summary>
    /// Set only after a successful generate call whose payload has a non-null code list, then
    /// passed to RecoveryCodesDialog.
    /// </summary>
    private string[] _recoveryCodes;
    private string _statusMessage;

    /// <summary>
    /// Builds the markup by hand with literal sequence numbers. Each number must stay fixed for its
    /// source position so the renderer can diff correctly between renders. Numbers may skip, but
    /// reusing one for a different element would confuse the diff.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudDialog>(0);
        builder.AddAttribute(1, nameof(MudDialog.TitleContent), (RenderFragment)(title =>
        {
            title.OpenComponent<MudText>(2);
            title.AddAttribute(3, nameof(MudText.Typo), Typo.h6);
            title.AddAttribute(4, nameof(MudText.ChildContent), (RenderFragment)(text =>
            {
                text.OpenComponent<MudIcon>(5);
                text.AddAttribute(6, nameof(MudIcon.Icon), SettingsIcon);
                text.AddAttribute(7, nameof(MudIcon.Class), "mr-3 mb-n1");
                text.CloseComponent();
                text.AddContent(8, _localizer["Reset Two-Factor Authentication Recovery Codes"].Value);
            }));
            title.CloseComponent();
        }));
        builder.AddAttribute(10, nameof(MudDialog.DialogContent), (RenderFragment)(content =>
        {
            content.OpenComponent<MudAlert>(11);
            content.AddAttribute(12, nameof(MudAlert.Severity), Severity.Error);
            content.AddAttribute(13, nameof(MudAlert.ChildContent), (RenderFragment)(alert =>
            {
                alert.AddContent(14, _localizer["If you lose your device and don't have the recovery codes you will lose access to your account"].Value);
            }));
            content.CloseComponent();

            content.OpenComponent<MudText>(16);
            content.AddAttribute(17, nameof(MudText.Style), "text-align: justify");
            content.AddAttribute(18, nameof(MudText.Typo), Typo.body2);
            content.AddAttribute(19, nameof(MudText.ChildContent), (RenderFragment)(text =>
            {
                text.AddContent(20, _localizer["Generating new recovery codes does not change the keys used in authenticator apps."].Value);
            }));
            content.CloseComponent();

            content.OpenComponent<MudText>(22);
            content.AddAttribute(23, nameof(MudText.Typo), Typo.body2);
            content.AddAttribute(24, nameof(MudText.ChildContent), (RenderFragment)(text =>
            {
                text.AddContent(25, _localizer["If you wish to change the key used in an authenticator app you should"].Value);
                text.AddContent(26, " ");
                text.AddContent(27, _localizer["Reset Authenticator App"].Value);
                text.AddContent(28, ".");
            }));
            content.CloseComponent();

            // Rendered only after OnInitializedAsync finds two-factor disabled. The first render,
            // which happens before that await completes, shows no warning.
            if (!_isTwoFactorEnabled)
            {
                content.OpenComponent<MudAlert>(29);
                content.AddAttribute(30, nameof(MudAlert.Severity), Severity.Warning);
                content.AddAttribute(31, nameof(MudAlert.ChildContent), (RenderFragment)(alert =>
                {
                    alert.AddContent(32, _statusMessage);
                }));
                content.CloseComponent();
            }
        }));
        builder.AddAttribute(33, nameof(MudDialog.DialogActions), (RenderFragment)(actions =>
        {
            actions.OpenComponent<MudButton>(34);
            // Cancel dismisses the dialog with a canceled result, so Create returns null.
            actions.AddAttribute(35, nameof(MudButton.OnClick), EventCallback.Factory.Create<MouseEventArgs>(this, Cancel));
            actions.AddAttribute(36, nameof(MudButton.Color), Color.Default);
            actions.AddAttribute(37, nameof(MudButton.Style), "float:right");
            actions.AddAttribute(38, nameof(MudButton.Class), "mr-3");
            actions.AddAttribute(39, nameof(MudButton.Variant), Variant.Filled);
            actions.AddAttribute(40, nameof(MudButton.ChildContent), (RenderFragment)(button =>
            {
                button.OpenComponent<MudText>(41);
                button.AddAttribute(42, nameof(MudText.ChildContent), (RenderFragment)(text =>
                {
                    text.AddContent(43, _localizer["Cancel"].Value);
                }));
                button.CloseComponent();
            }));
            actions.CloseComponent();

            actions.OpenComponent<MudButton>(45);
            actions.AddAttribute(46, nameof(MudButton.ButtonType), ButtonType.Submit);
            actions.AddAttribute(47, nameof(MudButton.Style), "float:right");
            actions.AddAttribute(48, nameof(MudButton.Variant), Variant.Filled);
            actions.AddAttribute(49, nameof(MudButton.Color), Color.Error);
            // Generate2FaRecoveryCodes runs on click. The Submit button type has no form to submit
            // here, so the click callback does the work.
            actions.AddAttribute(50, nameof(MudButton.OnClick), EventCallback.Factory.Create<MouseEventArgs>(this, Generate2FaRecoveryCodes));
            actions.AddAttribute(51, nameof(MudButton.ChildContent), (RenderFragment)(button =>
            {
                button.OpenComponent<MudText>(54);
                button.AddAttribute(55, nameof(MudText.ChildContent), (RenderFragment)(text =>
                {
                    text.AddContent(56, _localizer["Generate"].Value);
                }));
                button.CloseComponent();
            }));
            actions.CloseComponent();
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// Fetches the two-factor state once per dialog instance. Blazor re-renders when this
    /// completes, which is how the warning appears. A failed response only shows snackbar errors
    /// and leaves the warning hidden.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        var response = await _manageClient.CheckUser2FaState();
        if (response.IsSuccessStatusCode)
        {
            if (!response.Payload.IsTwoFactorEnabled)
            {
                _isTwoFactorEnabled = false;
                _statusMessage = response.Payload.StatusMessage;
            }
        }
        else
        {
            _snackbarApiExceptionProvider.ShowErrors(response.ApiErrorResponse);
        }
    }
    /// <summary>
    /// Requests new recovery codes and routes the outcome: success opens the codes dialog, failure
    /// shows errors, and a 401 also dismisses this dialog.
    /// </summary>
    async Task Generate2FaRecoveryCodes()
    {
        var response = await _manageClient.GenerateRecoveryCodes();
        if (response.IsSuccessStatusCode)
        {
            // True when the code list is null or empty, for example a payload with no codes. The
            // user is sent to the two-factor page without forcing a full page load or replacing
            // the history entry.
            if (!(response.Payload.RecoveryCodes?.Any() ?? false))
            {
                _navigationManager.NavigateTo($"account/manage/twoFactorAuthentication", false, false);
            }

            // Checked separately from the empty test. An empty but non-null list therefore both
            // navigates and continues into this block, while a null list only navigates.
            if (response.Payload.RecoveryCodes is not null)
            {
                // Copies the sequence into an array so the codes dialog gets a fixed snapshot.
                _recoveryCodes = response.Payload.RecoveryCodes.ToArray();
                _mudDialog.Close(DialogResult.Ok("success"));
                _snackbar.Add(response.Payload.StatusMessage, Severity.Success);
                ShowRecoveryCodes();
            }
        }
        else
        {
            _snackbarApiExceptionProvider.ShowErrors(response.ApiErrorResponse);
            // Null-conditional, because a failed response may carry no error body. Non-401
            // failures leave the dialog open so the user can retry or cancel.
            if (response.ApiErrorResponse?.Status == 401)
            {
                _mudDialog.Cancel();
            }
        }
    }
    /// <summary>
    /// Closes this dialog with the same "success" result as Generate2FaRecoveryCodes, then opens
    /// the codes dialog through the same dialog service. It does not await that second dialog.
    /// </summary>
    private void ShowRecoveryCodes()
    {
        _mudDialog.Close(DialogResult.Ok("success"));
        RecoveryCodesDialog.Create(_dialogService, _recoveryCodes);
    }
    void Cancel() => _mudDialog.Cancel();

    /// <summary>
    /// Opens the dialog with the options returned by the GetDefaultDialogOption extension on the
    /// service.
    /// </summary>
    public static async Task<string> Create(IDialogService dialogService)
    {
        var maxWidth = dialogService.GetDefaultDialogOption();
        return await Create(dialogService, maxWidth);
    }
    /// <summary>
    /// Shows the dialog with an empty title string, since the visible title comes from
    /// TitleContent, and then waits until it is closed or canceled.
    /// </summary>
    public static async Task<string> Create(IDialogService dialogService, DialogOptions options)
    {
        var dialog = await dialogService.ShowAsync<GenerateRecoveryCodesDialog>(string.Empty, options);
        var result = await dialog.Result;

        // A cancel, whether by the Cancel button or a 401 response, returns null. So does a close
        // that carries no data.
        if (result.Canceled || result.Data is null)
        {
            return default!;
        }

        // Yields "success" when the dialog was closed by a successful generate; any non-string
        // data becomes null through the as cast.
        return result.Data as string;
    }
}
