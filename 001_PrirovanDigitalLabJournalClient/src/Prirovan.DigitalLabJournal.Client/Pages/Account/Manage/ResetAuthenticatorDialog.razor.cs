/*
 * Shows a confirmation dialog that resets the user's authenticator key through the manage client.
 * Callers open it with the static Create methods, which await the dialog's result and turn it into
 * a string: "success" after a reset goes through, or null when the dialog is cancelled. The
 * hand-built render tree shows a warning and two buttons. Cancel closes the dialog at once. The
 * reset button calls the server, re-authenticates with the returned auth response and closes with
 * an Ok result. Server errors appear as snackbars, and an unauthorized reply also cancels the
 * dialog.
 */
using System;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using MudBlazor;
using Prirovan.DigitalLabJournal.Application.Features.Account.Manage.Queries.GetUser;
using Prirovan.DigitalLabJournal.Client.Contracts.Consumers;
using Prirovan.DigitalLabJournal.Client.Contracts.Managers;
using Prirovan.DigitalLabJournal.Client.Contracts.Services;
using Prirovan.DigitalLabJournal.Client.Extensions;
using Prirovan.DigitalLabJournal.Client.Features.Identity.Manage.Commands.ResetAuthenticator;
using Prirovan.DigitalLabJournal.Client.Helpers;
using Prirovan.DigitalLabJournal.Client.Providers;
using Prirovan.DigitalLabJournal.Client.Services;
using Prirovan.DigitalLabJournal.CrossCutting;

namespace Prirovan.DigitalLabJournal.Client.Pages.Account.Manage
{
    public class ResetAuthenticatorDialog : ComponentBase
    {
        /// <summary>
        /// Raw SVG markup handed to MudIcon's Icon parameter to draw the icon before the title
        /// text.
        /// </summary>
        private const string SettingsIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M12 10c-1.1 0-2 .9-2 2s.9 2 2 2 2-.9 2-2-.9-2-2-2zm7-7H5c-1.11 0-2 .9-2 2v14c0 1.1.89 2 2 2h14c1.11 0 2-.9 2-2V5c0-1.1-.89-2-2-2zm-1.75 9c0 .23-.02.46-.05.68l1.48 1.16c.13.11.17.3.08.45l-1.4 2.42c-.09.15-.27.21-.43.15l-1.74-.7c-.36.28-.76.51-1.18.69l-.26 1.85c-.03.17-.18.3-.35.3h-2.8c-.17 0-.32-.13-.35-.29l-.26-1.85c-.43-.18-.82-.41-1.18-.69l-1.74.7c-.16.06-.34 0-.43-.15l-1.4-2.42c-.09-.15-.05-.34.08-.45l1.48-1.16c-.03-.23-.05-.46-.05-.69 0-.23.02-.46.05-.68l-1.48-1.16c-.13-.11-.17-.3-.08-.45l1.4-2.42c.09-.15.27-.21.43-.15l1.74.7c.36-.28.76-.51 1.18-.69l.26-1.85c.03-.17.18-.3.35-.3h2.8c.17 0 .32.13.35.29l.26 1.85c.43.18.82.41 1.18.69l1.74-.7c.16-.06.34 0 .43.15l1.4 2.42c.09.15.05.34-.08.45l-1.48 1.16c.03.23.05.46.05.69z\"/>";

        /// <summary>
        /// Injected properties are filled by the DI container before OnInitializedAsync runs, so
        /// every method below can use them without null checks.
        /// </summary>
        [Inject] private IAuthenticationService _authenticationService { get; set; }
        [Inject] private IManageClient _manageClient { get; set; }
        [Inject] private SnackbarApiExceptionProvider _snackbarApiExceptionProvider { get; set; }
        [Inject] private IStringLocalizer<ResetAuthenticatorDialog> _localizer { get; set; }
        [Inject] private NavigationHistory _navigationHistory { get; set; }
        [Inject] private NavigationManager _navigationManager { get; set; }
        [Inject] private ISnackbar _snackbar { get; set; }
        [Inject] private IDialogService _dialogService { get; set; }
        /// <summary>
        /// Cascaded by MudBlazor when the component is shown through IDialogService; calling Close
        /// or Cancel on it completes the dialog.Result that Create awaits.
        /// </summary>
        [CascadingParameter] private MudDialogInstance _mudDialog { get; set; }

        [Inject] private IBreadcrumbService _breadcrumbService { get; set; }
        [Inject] private ClientNavigationUrls _clientUrls { get; set; }
        [Inject] private IAppStateManager _appStateManager { get; set; }

        /// <summary>
        /// The sequence numbers 0 to 46 are fixed literals, each used once in this method, so the
        /// renderer can match frames between renders when it diffs; reusing a number or making one
        /// depend on runtime data would break that matching.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudDialog>(0);
            builder.AddAttribute(1, "TitleContent", (RenderFragment)(title =>
            {
                title.OpenComponent<MudText>(2);
                title.AddComponentParameter(3, "Typo", Typo.h6);
                title.AddAttribute(4, "ChildContent", (RenderFragment)(titleText =>
                {
                    titleText.OpenComponent<MudIcon>(5);
                    titleText.AddComponentParameter(6, "Icon", SettingsIcon);
                    titleText.AddComponentParameter(7, "Class", "mr-3 mb-n1");
                    titleText.CloseComponent();
                    // Whitespace markup between the icon and the title text, so the two don't run
                    // together.
                    titleText.AddMarkupContent(8, "\r\n            ");
                    // Each text goes through the localizer; when no translation exists, Value
                    // falls back to the key itself, so the English key is what gets shown.
                    titleText.AddContent(9, _localizer["Reset Two-Factor Authentication App"].Value);
                }));
                title.CloseComponent();
            }));
            builder.AddAttribute(10, "DialogContent", (RenderFragment)(content =>
            {
                content.OpenComponent<MudAlert>(11);
                content.AddComponentParameter(12, "Severity", Severity.Warning);
                content.AddAttribute(13, "ChildContent", (RenderFragment)(alert =>
                {
                    alert.AddContent(14, _localizer["If you reset your authenticator key your authenticator app will not work until you reconfigure it."].Value);
                }));
                content.CloseComponent();
                content.AddMarkupContent(15, "\r\n        ");
                content.OpenComponent<MudText>(16);
                content.AddComponentParameter(17, "Typo", Typo.body2);
                content.AddAttribute(18, "ChildContent", (RenderFragment)(text =>
                {
                    text.AddContent(19, _localizer["This process disables Two-Factor Authentication until you verify your authenticator app."].Value);
                }));
                content.CloseComponent();
                content.AddMarkupContent(20, "\r\n        ");
                content.OpenComponent<MudText>(21);
                content.AddComponentParameter(22, "Typo", Typo.body2);
                content.AddAttribute(23, "ChildContent", (RenderFragment)(text =>
                {
                    text.AddContent(24, _localizer["If you do not complete your authenticator app configuration you may lose access to your account."].Value);
                }));
                content.CloseComponent();
            }));
            builder.AddAttribute(25, "DialogActions", (RenderFragment)(actions =>
            {
                actions.OpenComponent<MudButton>(26);
                // Cancel is synchronous, so it is wrapped as an Action rather than a Func<Task>.
                actions.AddComponentParameter(27, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, new Action(Cancel)));
                actions.AddComponentParameter(28, "Color", Color.Default);
                actions.AddComponentParameter(29, "Style", "float:right");
                actions.AddComponentParameter(30, "Class", "mr-3");
                actions.AddComponentParameter(31, "Variant", Variant.Filled);
                actions.AddAttribute(32, "ChildContent", (RenderFragment)(button =>
                {
                    button.OpenComponent<MudText>(33);
                    button.AddAttribute(34, "ChildContent", (RenderFragment)(text =>
                    {
                        text.AddContent(35, _localizer["Cancel"].Value);
                    }));
                    button.CloseComponent();
                }));
                actions.CloseComponent();
                actions.AddMarkupContent(36, "\r\n        ");
                actions.OpenComponent<MudButton>(37);
                actions.AddComponentParameter(38, "ButtonType", ButtonType.Submit);
                actions.AddComponentParameter(39, "Style", "float:right");
                actions.AddComponentParameter(40, "Variant", Variant.Filled);
                actions.AddComponentParameter(41, "Color", Color.Error);
                // An async handler: the EventCallback awaits ResetAuthenticatorApp and re-renders
                // the component once it finishes.
                actions.AddComponentParameter(42, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, new Func<Task>(ResetAuthenticatorApp)));
                actions.AddAttribute(43, "ChildContent", (RenderFragment)(button =>
                {
                    button.OpenComponent<MudText>(44);
                    button.AddAttribute(45, "ChildContent", (RenderFragment)(text =>
                    {
                        text.AddContent(46, _localizer["Reset Authenticator App"].Value);
                    }));
                    button.CloseComponent();
                }));
                actions.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Loads the current user when the dialog opens; only a failure has any effect here,
        /// showing the API errors while the dialog stays open.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            var userResponseResult = await _manageClient.GetUser();

            if (!userResponseResult.IsSuccessStatusCode)
            {
                _snackbarApiExceptionProvider.ShowErrors(userResponseResult.ApiErrorResponse);
            }
        }

        /// <summary>
        /// Runs the reset on the server and either completes the dialog or reports errors,
        /// depending on the response status.
        /// </summary>
        private async Task ResetAuthenticatorApp()
        {
            var responseWrapper = await _manageClient.ResetAuthenticator();

            if (responseWrapper.IsSuccessStatusCode)
            {
                // The reset response carries a new AuthResponse. ReAuthenticate is awaited before
                // Close, so by the time Create's caller resumes, the auth state has already been
                // replaced.
                await _authenticationService.ReAuthenticate(responseWrapper.Payload.AuthResponse);

                // "success" is the exact string Create hands back to its caller.
                _mudDialog.Close(DialogResult.Ok("success"));

                // The confirmation text comes from the server payload and is shown after the
                // dialog closes.
                _snackbar.Add(responseWrapper.Payload.StatusMessage, Severity.Success);
            }
            else
            {
                _snackbarApiExceptionProvider.ShowErrors(responseWrapper.ApiErrorResponse);
                // The null-conditional check skips the cancel when no error body came back. A 401
                // cancels the dialog, so Create returns null. Any other failure leaves the dialog
                // open so the user can retry or press Cancel.
                if (responseWrapper.ApiErrorResponse?.Status == 401)//unauthorized
                {
                    _mudDialog.Cancel();
                }
            }
        }

        private void Cancel()
        {
            _mudDialog.Cancel();
        }


        /// <summary>
        /// Convenience overload that takes the app's default dialog options from the
        /// GetDefaultDialogOption extension.
        /// </summary>
        public static async Task<string> Create(IDialogService dialogService)
        {
            var dialogOptions = dialogService.GetDefaultDialogOption();

            return await Create(dialogService, dialogOptions);
        }

        public static async Task<string> Create(IDialogService dialogService, DialogOptions options)
        {
            // The title argument is empty because the TitleContent fragment in the render tree
            // supplies the heading.
            var dialog = await dialogService.ShowAsync<ResetAuthenticatorDialog>(string.Empty, options);

            // Suspends until the dialog calls Close or Cancel on its MudDialogInstance.
            var result = await dialog.Result;

            // Cancel, a 401 in ResetAuthenticatorApp, or a close by the dialog host all end here
            // with null.
            if (result.Canceled) return default;

            // Guards against non-string data. For example, Ok("success") passes and yields
            // "success", while Ok(true) returns null.
            if (result.Data is not string) return default;

            return result.Data as string;
        }
    }
}
