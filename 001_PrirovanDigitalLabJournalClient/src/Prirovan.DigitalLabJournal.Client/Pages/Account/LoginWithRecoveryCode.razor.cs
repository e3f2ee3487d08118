/*
 * Renders the recovery-code login page, which the authenticator-code page links to, and sends the
 * entered code with the route user name to the accounts API. One command object is edited by the
 * text field and validated by FluentValidation through the EditForm, and only a valid submit calls
 * LoginWith2FaRecoveryCode. On success the auth response is passed to the authentication service's
 * Login, and the saved return URL is read, cleared and navigated to. On failure the API errors go
 * to the form fields and to a snackbar. Unlike the authenticator page, it sends no password and
 * does no password-change handling.
 */
using Blazored.FluentValidation;
using FluentValidation;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Localization;
using MudBlazor;
using Prirovan.DigitalLabJournal.Client.Contracts.Consumers;
using Prirovan.DigitalLabJournal.Client.Contracts.Managers;
using Prirovan.DigitalLabJournal.Client.Contracts.Providers;
using Prirovan.DigitalLabJournal.Client.Contracts.Services;
using Prirovan.DigitalLabJournal.Client.Features.Identity.Account.Commands.LoginWithRecoveryCode;
using Prirovan.DigitalLabJournal.Client.Helpers;
using Prirovan.DigitalLabJournal.Client.Providers;
using Prirovan.DigitalLabJournal.Client.Services;
using Prirovan.DigitalLabJournal.CrossCutting;

namespace Prirovan.DigitalLabJournal.Client.Pages.Account
{
    [Layout(typeof(Layouts.AccountLayout))]
    [Route("/account/loginWithRecoveryCode/{username}")]
    public class LoginWithRecoveryCode : ComponentBase
    {

        [Inject] private IAuthenticationService _authenticationService { get; set; }
        [Inject] private IAccountsClient _accountsClient { get; set; }
        [Inject] private IReturnUrlProvider _returnUrlProvider { get; set; }
        [Inject] private SnackbarApiExceptionProvider _snackbarApiExceptionProvider { get; set; }

        [Inject] private IStringLocalizer<LoginWithRecoveryCode> _localizer { get; set; }

        [Inject] private NavigationHistory _navigationHistory { get; set; }

        [Inject] private NavigationManager _navigationManager { get; set; }

        [Inject] private ISnackbar _snackbar { get; set; }

        [Inject] private IDialogService _dialogService { get; set; }
        [Inject] private IBreadcrumbService _breadcrumbService { get; set; }
        [Inject] private ClientNavigationUrls _clientUrls { get; set; }

        [Inject] private IAppStateManager _appStateManager { get; set; }

        /// <summary>
        /// The only model on the page; the text field writes the code into it, and the submit
        /// handler adds the user name just before sending.
        /// </summary>
        private LoginWithRecoveryCodeCommand _loginWithRecoveryCodeCommand = new();

        /// <summary>
        /// Null until the reference capture in the first render assigns it; submit can only happen
        /// after that render.
        /// </summary>
        private EditContextApiExceptionFallback _editContextApiExceptionFallback;

        /// <summary>
        /// Bound from the {username} route segment, because Blazor route parameter matching ignores
        /// case.
        /// </summary>
        [Parameter]
        public string Username { get; set; }

        /// <summary>
        /// The sequence numbers must stay fixed for each source position so the renderer can diff
        /// them between renders; gaps are allowed.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<EditForm>(0);
            builder.AddComponentParameter(1, "Model", _loginWithRecoveryCodeCommand);
            // Runs only after the registered validators pass, so a code that fails validation is
            // never sent.
            builder.AddComponentParameter(2, "OnValidSubmit", EventCallback.Factory.Create<EditContext>(this, LoginWith2FaRecoveryCode));
            builder.AddAttribute(3, "ChildContent", (RenderFragment<EditContext>)(context => form =>
            {
                form.OpenComponent<EditContextApiExceptionFallback>(4);
                form.AddComponentReferenceCapture(5, value => _editContextApiExceptionFallback = (EditContextApiExceptionFallback)value);
                form.CloseComponent();

                // Registers the command's FluentValidation validator with the form's EditContext.
                form.OpenComponent<FluentValidationValidator>(7);
                form.CloseComponent();

                form.OpenComponent<MudText>(9);
                form.AddComponentParameter(10, "Typo", Typo.h4);
                form.AddComponentParameter(11, "GutterBottom", true);
                form.AddComponentParameter(12, "ChildContent", (RenderFragment)(title =>
                {
                    title.AddContent(13, _localizer["Login with Recovery Code"].Value);
                }));
                form.CloseComponent();

                form.OpenComponent<MudTextField<string>>(15);
                form.AddComponentParameter(16, "Label", _localizer["Recovery Code"].Value);
                form.AddComponentParameter(17, "Variant", Variant.Outlined);
                // Links this field to RecoveryCode so that property's validation messages show
                // under the input.
                form.AddComponentParameter(18, "For", (System.Linq.Expressions.Expression<Func<string>>)(() => _loginWithRecoveryCodeCommand.RecoveryCode));
                form.AddComponentParameter(19, "Value", _loginWithRecoveryCodeCommand.RecoveryCode);
                // Creating the callback with this as receiver re-renders the page after each
                // change, keeping the field's Value in sync with the command.
                form.AddComponentParameter(20, "ValueChanged", EventCallback.Factory.Create<string>(this, value => _loginWithRecoveryCodeCommand.RecoveryCode = value));
                form.CloseComponent();

                form.OpenComponent<MudDivider>(22);
                form.CloseComponent();

                form.OpenComponent<MudButton>(24);
                form.AddComponentParameter(25, "ButtonType", ButtonType.Submit);
                form.AddComponentParameter(26, "Style", "margin-top: 4px");
                form.AddComponentParameter(27, "Variant", Variant.Filled);
                form.AddComponentParameter(28, "Color", Color.Primary);
                form.AddComponentParameter(29, "Size", Size.Large);
                form.AddComponentParameter(30, "FullWidth", true);
                form.AddComponentParameter(31, "ChildContent", (RenderFragment)(button =>
                {
                    button.OpenComponent<MudText>(32);
                    button.AddComponentParameter(33, "ChildContent", (RenderFragment)(caption =>
                    {
                        caption.AddContent(34, _localizer["Submit"].Value);
                    }));
                    button.CloseComponent();
                }));
                form.CloseComponent();

                form.OpenComponent<MudExpansionPanels>(36);
                form.AddComponentParameter(37, "ChildContent", (RenderFragment)(panels =>
                {
                    panels.OpenComponent<MudExpansionPanel>(38);
                    panels.AddComponentParameter(39, "Text", _localizer["Validation Summary"].Value);
                    // Open, disabled and without an icon, the summary panel stays visible and
                    // cannot be collapsed.
                    panels.AddComponentParameter(40, "Expanded", true);
                    panels.AddComponentParameter(41, "Disabled", true);
                    panels.AddComponentParameter(42, "HideIcon", true);
                    panels.AddComponentParameter(43, "ChildContent", (RenderFragment)(panel =>
                    {
                        panel.OpenComponent<MudText>(44);
                        panel.AddComponentParameter(45, "Color", Color.Error);
                        panel.AddComponentParameter(46, "ChildContent", (RenderFragment)(summary =>
                        {
                            summary.OpenComponent<ValidationSummary>(47);
                            summary.CloseComponent();
                        }));
                        panel.CloseComponent();
                    }));
                    panels.CloseComponent();
                }));
                form.CloseComponent();
            }));
            builder.CloseComponent();
        }

        private async Task LoginWith2FaRecoveryCode()
        {
            // The user name comes from the route at submit time, not from an input.
            _loginWithRecoveryCodeCommand.UserName = Username;
            var response = await _accountsClient.LoginWithRecoveryCode(_loginWithRecoveryCodeCommand);
            if (response.IsSuccessStatusCode)
            {
                // Uses Login rather than the ReAuthenticate call that the authenticator page
                // makes, and skips password-change handling before navigating.
                await _authenticationService.Login(response.Payload.AuthResponse);
                string returnUrl = await _returnUrlProvider.GetReturnUrl();
                // Cleared after reading so the same return target is not reused by a later login.
                await _returnUrlProvider.RemoveReturnUrl();
                // A client-side navigation (forceLoad false) that pushes a new history entry
                // (replace false).
                _navigationManager.NavigateTo(returnUrl, false, false);
            }
            else
            {
                // A failed response feeds both the form-field errors and the snackbar; the
                // null-forgiving operator assumes ApiErrorResponse is present whenever the status
                // is not successful.
                _editContextApiExceptionFallback.PopulateFormErrors(response.ApiErrorResponse!);
                _snackbarApiExceptionProvider.ShowErrors(response.ApiErrorResponse!);
            }
        }

    }
}
