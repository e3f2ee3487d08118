/*
 * Renders the second login step, where the user enters an authenticator code that is sent to the
 * accounts API together with the route user name and a password held in app state. The inputs
 * write straight into one command object, which the EditForm validates with FluentValidation, and
 * only a valid submit reaches LoginWith2FaUser. On success the session is re-authenticated,
 * password-change handling runs, and the browser goes to the saved return URL, which is cleared
 * first. On failure the API errors appear both on the form and in a snackbar. A link sends users
 * without their device to the recovery-code page for the same user.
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
using Prirovan.DigitalLabJournal.Client.Features.Identity.Account.Commands.LoginWith2fa;
using Prirovan.DigitalLabJournal.Client.Helpers;
using Prirovan.DigitalLabJournal.Client.Providers;
using Prirovan.DigitalLabJournal.Client.Services;
using Prirovan.DigitalLabJournal.CrossCutting;

namespace Prirovan.DigitalLabJournal.Client.Pages.Account
{
    [Layout(typeof(Layouts.AccountLayout))]
    [Route("/account/loginWith2Fa/{username}")]
    public class LoginWith2Fa : ComponentBase
    {
        [Inject] private RequiredChangePasswordManager _requiredChangePasswordManager { get; set; }

        [Inject] private IAuthenticationService _authenticationService { get; set; }
        [Inject] private IAccountsClient _accountsClient { get; set; }
        [Inject] private IReturnUrlProvider _returnUrlProvider { get; set; }
        [Inject] private SnackbarApiExceptionProvider _snackbarApiExceptionProvider { get; set; }

        [Inject] private IStringLocalizer<LoginWith2Fa> _localizer { get; set; }

        [Inject] private NavigationHistory _navigationHistory { get; set; }

        [Inject] private NavigationManager _navigationManager { get; set; }

        [Inject] private ISnackbar _snackbar { get; set; }

        [Inject] private IDialogService _dialogService { get; set; }
        [Inject] private IBreadcrumbService _breadcrumbService { get; set; }
        [Inject] private ClientNavigationUrls _clientUrls { get; set; }
        [Inject] private IAppStateManager _appStateManager { get; set; }

        /// <summary>
        /// The single model for the page: the EditForm validates it, the inputs write into it, and
        /// the submit handler adds the user name and password just before sending it.
        /// </summary>
        private LoginWith2FaCommand _loginWith2FaCommand = new();
        /// <summary>
        /// Set once in OnInitialized, which runs before the first render, so the link already has
        /// its target the first time it is drawn.
        /// </summary>
        private string _recoveryCodeUrl;

        /// <summary>
        /// Assigned by the reference capture in the render tree, so it stays null until the first
        /// render has finished; the submit handler cannot run before that render.
        /// </summary>
        private EditContextApiExceptionFallback _editContextApiExceptionFallback;

        /// <summary>
        /// Filled from the {username} route segment, because Blazor matches route parameters to
        /// properties without regard to case; it feeds both the recovery link and the command.
        /// </summary>
        [Parameter]
        public string UserName { get; set; }

        /// <summary>
        /// A hand-written render tree: each sequence number must stay fixed for its source position
        /// because the renderer diffs by them, while gaps between numbers are allowed.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<EditForm>(0);
            builder.AddComponentParameter(1, "Model", _loginWith2FaCommand);
            // Invoked only when every validator registered on the EditContext reports no errors,
            // so invalid input never reaches the API.
            builder.AddComponentParameter(2, "OnValidSubmit", EventCallback.Factory.Create<EditContext>(this, LoginWith2FaUser));
            builder.AddAttribute(3, "ChildContent", (RenderFragment<EditContext>)(context => form =>
            {
                form.OpenComponent<EditContextApiExceptionFallback>(4);
                form.AddComponentReferenceCapture(5, value => _editContextApiExceptionFallback = (EditContextApiExceptionFallback)value);
                form.CloseComponent();

                // Attaches FluentValidation to the form's EditContext so the command's validator
                // runs on submit and as fields change.
                form.OpenComponent<FluentValidationValidator>(7);
                form.CloseComponent();

                form.OpenComponent<MudText>(9);
                form.AddComponentParameter(10, "Typo", Typo.h4);
                form.AddComponentParameter(11, "GutterBottom", true);
                form.AddComponentParameter(12, "ChildContent", (RenderFragment)(title =>
                {
                    title.AddContent(13, _localizer["Login with Authenticator Code"].Value);
                }));
                form.CloseComponent();

                form.OpenComponent<MudText>(15);
                form.AddComponentParameter(16, "ChildContent", (RenderFragment)(hint =>
                {
                    hint.AddContent(17, _localizer["Don't have access to your authenticator device?"].Value);
                    hint.AddContent(18, " ");
                    hint.AddContent(19, _localizer["You can"].Value);
                    hint.AddContent(20, " ");
                    hint.OpenComponent<MudLink>(21);
                    // Keeps the current user name in the recovery path so the recovery page logs
                    // in the same account.
                    hint.AddComponentParameter(22, "Href", _recoveryCodeUrl);
                    hint.AddComponentParameter(23, "ChildContent", (RenderFragment)(link =>
                    {
                        link.AddContent(24, _localizer["log in with a recovery code"].Value);
                    }));
                    hint.CloseComponent();
                }));
                form.CloseComponent();

                form.OpenComponent<MudTextField<string>>(26);
                form.AddComponentParameter(27, "Label", _localizer["Authenticator Code"].Value);
                form.AddComponentParameter(28, "Variant", Variant.Outlined);
                // The For expression ties this field to TwoFactorCode, so validation messages for
                // that property show under this input.
                form.AddComponentParameter(29, "For", (System.Linq.Expressions.Expression<Func<string>>)(() => _loginWith2FaCommand.TwoFactorCode));
                form.AddComponentParameter(30, "Value", _loginWith2FaCommand.TwoFactorCode);
                // Writes straight into the command; because the callback is created with this as
                // its receiver, the page re-renders after each change and Value stays in step.
                form.AddComponentParameter(31, "ValueChanged", EventCallback.Factory.Create<string>(this, value => _loginWith2FaCommand.TwoFactorCode = value));
                form.CloseComponent();

                form.OpenComponent<MudSwitch<bool>>(33);
                form.AddComponentParameter(34, "Label", _localizer["Remember this machine"].Value);
                form.AddComponentParameter(35, "Color", Color.Info);
                form.AddComponentParameter(36, "Value", _loginWith2FaCommand.RememberMachine);
                form.AddComponentParameter(37, "ValueChanged", EventCallback.Factory.Create<bool>(this, value => _loginWith2FaCommand.RememberMachine = value));
                form.CloseComponent();

                form.OpenComponent<MudDivider>(39);
                form.CloseComponent();

                form.OpenComponent<MudButton>(41);
                form.AddComponentParameter(42, "ButtonType", ButtonType.Submit);
                form.AddComponentParameter(43, "Style", "margin-top: 4px");
                form.AddComponentParameter(44, "Variant", Variant.Filled);
                form.AddComponentParameter(45, "Color", Color.Primary);
                form.AddComponentParameter(46, "Size", Size.Large);
                form.AddComponentParameter(47, "FullWidth", true);
                form.AddComponentParameter(48, "ChildContent", (RenderFragment)(button =>
                {
                    button.OpenComponent<MudText>(49);
                    button.AddComponentParameter(50, "ChildContent", (RenderFragment)(caption =>
                    {
                        caption.AddContent(51, _localizer["Submit"].Value);
                    }));
                    button.CloseComponent();
                }));
                form.CloseComponent();

                form.OpenComponent<MudExpansionPanels>(53);
                form.AddComponentParameter(54, "ChildContent", (RenderFragment)(panels =>
                {
                    panels.OpenComponent<MudExpansionPanel>(55);
                    panels.AddComponentParameter(56, "Text", _localizer["Validation Summary"].Value);
                    // Expanded, disabled and icon-free together keep the summary open all the
                    // time, and the user cannot collapse it.
                    panels.AddComponentParameter(57, "Expanded", true);
                    panels.AddComponentParameter(58, "Disabled", true);
                    panels.AddComponentParameter(59, "HideIcon", true);
                    panels.AddComponentParameter(60, "ChildContent", (RenderFragment)(panel =>
                    {
                        panel.OpenComponent<MudText>(61);
                        panel.AddComponentParameter(62, "Color", Color.Error);
                        panel.AddComponentParameter(63, "ChildContent", (RenderFragment)(summary =>
                        {
                            summary.OpenComponent<ValidationSummary>(64);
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

        protected override void OnInitialized()
        {
            // Built only here, so if UserName changes while this component instance is reused, the
            // link keeps the earlier user.
            _recoveryCodeUrl = $"/account/LoginWithRecoveryCode/{UserName}";
        }

        private async Task LoginWith2FaUser()
        {
            // The user name and password are filled in only at submit time and are not bound to
            // inputs. The password is whatever app state holds when the user submits.
            _loginWith2FaCommand.UserName = UserName;
            _loginWith2FaCommand.Password = _appStateManager.UserPasswordFor2Fa;
            var response =await _accountsClient.LoginWith2Fa(_loginWith2FaCommand);
            if (response.IsSuccessStatusCode)
            {
                // The session is updated from the returned auth response before the
                // password-change handling and navigation that follow.
                await _authenticationService.ReAuthenticate(response.Payload.AuthResponse);
                await _requiredChangePasswordManager.HandleChangePassword();
                string returnUrl = await _returnUrlProvider.GetReturnUrl();
                // The return URL is read first and then removed, so a later login does not land on
                // the same saved target.
                await _returnUrlProvider.RemoveReturnUrl();
                // forceLoad false keeps this a client-side navigation, and replace false adds a
                // history entry instead of replacing this page.
                _navigationManager.NavigateTo(returnUrl, false, false);
            }
            else
            {
                // One error response feeds both the per-field form errors and the snackbar; the
                // null-forgiving operator assumes a failed response always carries
                // ApiErrorResponse.
                _editContextApiExceptionFallback.PopulateFormErrors(response.ApiErrorResponse!);
                _snackbarApiExceptionProvider.ShowErrors(response.ApiErrorResponse!);
            }
        }

    }
}
