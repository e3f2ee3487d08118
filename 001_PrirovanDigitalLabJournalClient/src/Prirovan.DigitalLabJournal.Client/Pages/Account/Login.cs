/*
 * Blazor login page whose markup is built in code: a paper panel holds a localized title and a
 * LoginForm. The form is bound both ways to the shared _loginCommand. The query string can
 * pre-fill that command's email and login type, and a department list cached in local storage
 * turns on a user picker that fills in the email. On submit the accounts client is called. If
 * two-factor is required, the page moves to the 2FA route and keeps the password in app state.
 * Otherwise it signs in, loads defaults, checks for a required password change and returns to the
 * stored return URL.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Blazored.LocalStorage;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Localization;
using MudBlazor;
using Prirovan.DigitalLabJournal.Application.Departments;
using Prirovan.DigitalLabJournal.Application.Enums;
using Prirovan.DigitalLabJournal.Application.Features.Account.Commands.Login;
using Prirovan.DigitalLabJournal.Application.Users;
using Prirovan.DigitalLabJournal.Client.Components;
using Prirovan.DigitalLabJournal.Client.Contracts.Consumers;
using Prirovan.DigitalLabJournal.Client.Contracts.Managers;
using Prirovan.DigitalLabJournal.Client.Contracts.Providers;
using Prirovan.DigitalLabJournal.Client.Contracts.Services;
using Prirovan.DigitalLabJournal.Client.Helpers;
using Prirovan.DigitalLabJournal.Client.Layouts;
using Prirovan.DigitalLabJournal.Client.Pages.Account.Components;
using Prirovan.DigitalLabJournal.Client.Services;
using Prirovan.DigitalLabJournal.CrossCutting;
using Prirovan.DigitalLabJournal.CrossCutting.Helpers;

namespace Prirovan.DigitalLabJournal.Client.Pages.Account {
    [Layout(typeof(AccountLayout))]
    [Route("/account/Login")]
    public class Login : ComponentBase {
        [Inject] private ILocalStorageService _localStorageService { get; set; }
        [Inject] private IReturnUrlProvider _returnUrlProvider { get; set; }
        [Inject] private IAuthenticationService _authenticationService { get; set; }
        [Inject] private IAccountsClient _accountsClient { get; set; }
        [Inject] private RequiredChangePasswordManager _requiredChangePasswordManager { get; set; }
        [Inject] private InitiatorManager _initiatorManager { get; set; }
        [Inject] private EncoderHelper _encoderHelper { get; set; }
        [Inject] private IStringLocalizer<Login> _localizer { get; set; }
        [Inject] private NavigationHistory _navigationHistory { get; set; }
        [Inject] private NavigationManager _navigationManager { get; set; }
        [Inject] private ISnackbar _snackbar { get; set; }
        [Inject] private IDialogService _dialogService { get; set; }
        [Inject] private IBreadcrumbService _breadcrumbService { get; set; }
        [Inject] private ClientNavigationUrls _clientUrls { get; set; }
        [Inject] private IAppStateManager _appStateManager { get; set; }

        /// <summary>
        /// Shared state: OnParametersSet and OnSelectUserHandler change its fields in place, while
        /// the form's LoginCommandChanged callback replaces the whole instance.
        /// </summary>
        LoginCommand _loginCommand = new LoginCommand();
        /// <summary>
        /// Starts empty, so the user picker stays hidden unless OnInitializedAsync finds a
        /// non-empty cached list.
        /// </summary>
        List<DepartmentResponse> _departments = new();
        /// <summary>
        /// Filled by the reference capture in BuildRenderTree only after the first render, so it is
        /// null before then and is used with ?. in the error callback.
        /// </summary>
        private LoginForm? _loginForm;

        //Email -> username
        [SupplyParameterFromQuery(Name = "username")]
        public string Username { get; set; }

        [SupplyParameterFromQuery(Name = "logintype")]
        public string? SelectedLoginType { get; set; }

        /// <summary>
        /// Sequence numbers are fixed literals so Blazor's diff can match frames between renders.
        /// Any new frame needs its own number, unique within its builder.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder) {
            builder.OpenComponent<MudPaper>(0);
            builder.AddComponentParameter(1, "Elevation", 25);
            builder.AddComponentParameter(2, "Class", "pa-4");
            builder.AddComponentParameter(3, "ChildContent", (RenderFragment)(paperBuilder => {
                paperBuilder.OpenComponent<MudText>(4);
                paperBuilder.AddComponentParameter(5, "Typo", Typo.h4);
                paperBuilder.AddComponentParameter(6, "GutterBottom", true);
                paperBuilder.AddComponentParameter(7, "ChildContent",
                    (RenderFragment)(textBuilder => textBuilder.AddContent(8, _localizer["Login"].Value)));
                paperBuilder.CloseComponent();

                paperBuilder.OpenComponent<LoginForm>(10);
                paperBuilder.AddComponentParameter(11, "Localizer", (IStringLocalizer)_localizer);
                paperBuilder.AddComponentParameter(12, "OnSubmit",
                    EventCallback.Factory.Create<LoginCommand>(this, OnLoginSubmitHandler));
                paperBuilder.AddComponentParameter(13, "OnSelectUser",
                    EventCallback.Factory.Create(this, OnSelectUserHandler));
                // The picker shows only when the list has at least one department; an empty or
                // null list hides it.
                paperBuilder.AddComponentParameter(14, "IsSelectUserShow", _departments?.Any() == true);
                paperBuilder.AddComponentParameter(15, "LoginCommand", _loginCommand);
                // Completes the two-way binding: when the form raises a new command, the page
                // stores it, so the next render and later handlers use that instance.
                paperBuilder.AddComponentParameter(16, "LoginCommandChanged",
                    EventCallback.Factory.Create<LoginCommand>(this, value => _loginCommand = value));
                paperBuilder.AddComponentReferenceCapture(17, value => _loginForm = (LoginForm)value);
                paperBuilder.CloseComponent();
            }));
            builder.CloseComponent();
        }

        protected override async Task OnInitializedAsync() {
            await base.OnInitializedAsync();

            // Reads the "Departments" key. A missing key or an empty list leaves the default empty
            // list in place.
            var departments = await _localStorageService.GetItemAsync<List<DepartmentResponse>>("Departments");

            if (departments?.Any() == true) {
                _departments = departments;
            }
        }

        /// <summary>
        /// Runs after the query-string parameters are supplied, and again on each parameter update.
        /// An empty username leaves any email already set, such as one chosen in the picker.
        /// </summary>
        protected override void OnParametersSet() {
            base.OnParametersSet();
            if (!String.IsNullOrEmpty(Username))
                _loginCommand.Email = Username;

            // A missing or unparsable value falls back to password login; for example
            // "?logintype=abc" gives LoginByPassword. Enum.TryParse here is case-sensitive and
            // also accepts numeric strings.
            if (!String.IsNullOrEmpty(SelectedLoginType) && Enum.TryParse(SelectedLoginType, out LoginType type))
                _loginCommand.LoginType = type;
            else
                _loginCommand.LoginType = LoginType.LoginByPassword;
        }

        private async Task OnLoginSubmitHandler(LoginCommand loginCommand) {
            // API errors go to the form through the callback. A null wrapper ends the handler with
            // no navigation.
            ApiResponseWrapper<LoginResponse> responseWrapper = await _accountsClient.Login(loginCommand,
                apiErrorResponse => _loginForm?.ApiExceptionFallback(apiErrorResponse));

            if (responseWrapper != null) {
                if (responseWrapper.Payload.RequiresTwoFactor) {
                    // The email goes into the 2FA route. The "IgnoreConfirmation" history state is
                    // also used on the final redirect below.
                    _navigationManager.NavigateTo($"account/loginWith2Fa/{loginCommand.Email}", new NavigationOptions {
                        HistoryEntryState = "IgnoreConfirmation"
                    });

                    // The password is held in app state so the two-factor step has it without a
                    // second entry.
                    _appStateManager.UserPasswordFor2Fa = loginCommand.Password;
                }
                else {
                    // Each step is awaited in turn: sign in, load defaults, handle a forced
                    // password change, then redirect.
                    await _authenticationService.Login(responseWrapper.Payload.AuthResponse);
                    await _initiatorManager.LoadDefaultValues();

                    await _requiredChangePasswordManager.HandleChangePassword();

                    string returnUrl = await _returnUrlProvider.GetReturnUrl();

                    // The return URL is read and then removed, so a later login does not reuse it.
                    await _returnUrlProvider.RemoveReturnUrl();

                    _navigationManager.NavigateTo(returnUrl, new NavigationOptions {
                        HistoryEntryState = "IgnoreConfirmation"
                    });
                }
            }
        }

        private async Task OnSelectUserHandler() {
            // The dialog lists the cached departments and returns the chosen user, or null if none
            // is picked.
            DepartmentUserResponse? user = await DepartmentDialog.Create(_dialogService, _departments, new DialogOptions {
                MaxWidth = MaxWidth.Large, FullWidth = true
            });

            if (user is not null) {
                // Only the email is copied, so the password and login type stay as they were.
                _loginCommand.Email = user.Email;
            }
        }
    }
}
