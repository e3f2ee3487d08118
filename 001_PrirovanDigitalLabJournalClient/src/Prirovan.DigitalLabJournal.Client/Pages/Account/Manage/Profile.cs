/*
 * Loads the signed-in user's editable profile when the component starts, shows it as a card form,
 * and sends the edited first name, last name and phone number back as an update command.
 * `_userForEdit` is shared state: the form renders only once it is set, each text field writes
 * straight into it, and the submit handler reads from it. The form reference captured during
 * rendering is what the submit handler uses to attach server-side errors to the fields. Calls run
 * in this order: `OnInitializedAsync` fills the model, `BuildRenderTree` draws the form, and only
 * a valid submit from that form reaches `OnValidSubmitHandler`. The warning about uninitialized
 * non-nullable members is turned off because every field and injected property here is assigned
 * after construction.
 */
#pragma warning disable CS8618

using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Localization;
using MudBlazor;
using Prirovan.DigitalLabJournal.Application.Features.Account.Manage.Queries.GetUser;
using Prirovan.DigitalLabJournal.Client.Components.Forms;
using Prirovan.DigitalLabJournal.Client.Contracts.Consumers;
using Prirovan.DigitalLabJournal.Client.Contracts.Managers;
using Prirovan.DigitalLabJournal.Client.Contracts.Services;
using Prirovan.DigitalLabJournal.Client.Features.Identity.Manage.Commands.UpdateUserProfile;
using Prirovan.DigitalLabJournal.Client.Helpers;
using Prirovan.DigitalLabJournal.Client.Providers;
using Prirovan.DigitalLabJournal.Client.Services;


namespace Prirovan.DigitalLabJournal.Client.Pages.Account.Manage;

public class Profile : ComponentBase
{
    /// <summary>
    /// Stays null until `GetUser` succeeds, and stays null for good if it fails, so the page then
    /// renders nothing. It is the model the form validates, the target of every field's
    /// `ValueChanged`, and the source of the update command.
    /// </summary>
    private GetCurrentUserForEditResponse _userForEdit;
    /// <summary>
    /// Assigned by the reference capture at the end of the form's render. It is set whenever a
    /// submit can happen, because only the rendered form can raise `OnValidSubmit`.
    /// </summary>
    private DrasalixForm<GetCurrentUserForEditResponse> _drasalixFormRef;

    #region Injections

    /// <summary>
    /// Provides both the load (`GetUser`) and the save (`UpdateUserProfile`). Each response exposes
    /// `IsSuccessStatusCode`, `Payload` and `ApiErrorResponse`, and every call site here branches
    /// on them the same way.
    /// </summary>
    [Inject]
    private IManageClient _manageClient { get; set; }

    /// <summary>
    /// Shows the `ApiErrorResponse` as snackbar messages on both failure paths: the load and the
    /// save.
    /// </summary>
    [Inject]
    private SnackbarApiExceptionProvider _snackbarApiExceptionProvider { get; set; }

    #endregion

    #region

    /// <summary>
    /// Provides every label and title on the page. It is also handed to the form as its `Localizer`
    /// parameter.
    /// </summary>
    [Inject]
    private IStringLocalizer<Profile> _localizer { get; set; }

    [Inject]
    private NavigationHistory _navigationHistory { get; set; }

    [Inject]
    private NavigationManager _navigationManager { get; set; }

    [Inject]
    private ISnackbar _snackbar { get; set; }

    [Inject]
    private IDialogService _dialogService { get; set; }

    [Inject]
    private IBreadcrumbService _breadcrumbService { get; set; }

    [Inject]
    private ClientNavigationUrls _clientUrls { get; set; }

    [Inject]
    private IAppStateManager _appStateManager { get; set; }

    #endregion

    /// <summary>
    /// Draws nothing while `_userForEdit` is null, so the first render before the load finishes is
    /// empty. Each component and attribute carries a fixed sequence number that Blazor uses to
    /// match frames between renders. These numbers must stay unique and unchanged, so adding or
    /// moving elements needs new numbers, not reused ones.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        if (_userForEdit != null)
        {
            __builder.OpenComponent(0, typeof(DrasalixForm<GetCurrentUserForEditResponse>));
            // The form receives the same instance that the fields mutate, so validation always
            // checks the values currently on screen.
            __builder.AddComponentParameter(1, "FormModel",
                Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck(_userForEdit));
            // The callback is bound with this component as receiver, so the component re-renders
            // after `OnValidSubmitHandler` completes.
            __builder.AddComponentParameter(2, "OnValidSubmit",
                Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck(
                    Microsoft.AspNetCore.Components.EventCallback.Factory.Create(this, OnValidSubmitHandler)));
            __builder.AddComponentParameter(3, "FormName", "ProfileForm");
            __builder.AddComponentParameter(4, "Localizer",
                Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck(_localizer));
            // The child content takes the `EditContext` the form supplies. It is not used inside
            // the content; the fields bind straight to `_userForEdit`.
            __builder.AddAttribute(5, "ChildContent",
                (RenderFragment<Microsoft.AspNetCore.Components.Forms.EditContext>)((context) => __builder2 =>
                {
                    __builder2.OpenComponent<MudCard>(6);
                    __builder2.AddAttribute(7, "ChildContent", (RenderFragment)(__builder3 =>
                    {
                        __builder3.OpenComponent<MudCardHeader>(8);
                        __builder3.AddAttribute(9, "CardHeaderContent", (RenderFragment)(__builder4 =>
                        {
                            __builder4.OpenComponent<MudText>(10);
                            __builder4.AddComponentParameter(11, "Typo", Typo.h6);
                            __builder4.AddAttribute(12, "ChildContent", (RenderFragment)(__builder5 =>
                            {
                                __builder5.AddContent(13, _localizer["My Profile"]);
                            }));
                            __builder4.CloseComponent();
                        }));
                        __builder3.CloseComponent();
                        __builder3.AddMarkupContent(14, "\r\n            ");
                        __builder3.OpenComponent<MudCardContent>(15);
                        __builder3.AddAttribute(16, "ChildContent", (RenderFragment)(__builder4 =>
                        {
                            __builder4.OpenComponent<DrasalixFormField>(17);
                            __builder4.AddAttribute(18, "ChildContent", (RenderFragment)(__builder5 =>
                            {
                                // The email field is read-only and has no `For` expression, so no
                                // validation message is tied to it. It is also left out of the
                                // update command.
                                __builder5.OpenComponent<MudTextField<string>>(19);
                                __builder5.AddComponentParameter(20, "Label", (string)_localizer["Email"]);
                                __builder5.AddComponentParameter(21, "Variant", Variant.Outlined);
                                __builder5.AddComponentParameter(22, "Margin", Margin.Dense);
                                __builder5.AddComponentParameter(23, "ReadOnly", true);
                                __builder5.AddComponentParameter(24, "Value", _userForEdit.Email);
                                // Writes any change back into the model. The current value is
                                // passed only so the callback's argument type can be inferred as
                                // string.
                                __builder5.AddComponentParameter(25, "ValueChanged",
                                        Microsoft.AspNetCore.Components.EventCallback.Factory.Create<string>(this,
                                            Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers
                                                .CreateInferredEventCallback(this,
                                                    __value => _userForEdit.Email = __value, _userForEdit.Email)));
                                __builder5.CloseComponent();
                            }));
                            __builder4.CloseComponent();
                            __builder4.AddMarkupContent(26, "\r\n\r\n                ");
                            __builder4.OpenComponent<DrasalixFormField>(27);
                            __builder4.AddAttribute(28, "ChildContent", (RenderFragment)(__builder5 =>
                            {
                                __builder5.OpenComponent<MudTextField<string>>(29);
                                // The `For` expression ties this field to `Name` in the edit
                                // context. Validation messages for that property, including ones
                                // set after a failed save, then show under this field.
                                __builder5.AddComponentParameter(30, "For", (System.Linq.Expressions.Expression<Func<string>>)(() => _userForEdit.Name));
                                __builder5.AddComponentParameter(31, "Label", (string)_localizer["Firstname"]);
                                __builder5.AddComponentParameter(32, "Variant", Variant.Outlined);
                                __builder5.AddComponentParameter(33, "Margin", Margin.Dense);
                                __builder5.AddComponentParameter(34, "Value", _userForEdit.Name);
                                // Two-way binding. Each edit assigns the new text to
                                // `_userForEdit.Name`, which is the value `OnValidSubmitHandler`
                                // later copies into the command.
                                __builder5.AddComponentParameter(35, "ValueChanged",
                                        Microsoft.AspNetCore.Components.EventCallback.Factory.Create<string>(this,
                                            Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers
                                                .CreateInferredEventCallback(this,
                                                    __value => _userForEdit.Name = __value, _userForEdit.Name)));
                                __builder5.CloseComponent();
                            }));
                            __builder4.CloseComponent();
                            __builder4.AddMarkupContent(36, "\r\n\r\n                ");
                            __builder4.OpenComponent<DrasalixFormField>(37);
                            __builder4.AddAttribute(38, "ChildContent", (RenderFragment)(__builder5 =>
                            {
                                __builder5.OpenComponent<MudTextField<string>>(39);
                                // Same pattern as the first name: `Surname` is bound for
                                // validation messages and written back on every change.
                                __builder5.AddComponentParameter(40, "For", (System.Linq.Expressions.Expression<Func<string>>)(() => _userForEdit.Surname));
                                __builder5.AddComponentParameter(41, "Label", (string)_localizer["Lastname"]);
                                __builder5.AddComponentParameter(42, "Variant", Variant.Outlined);
                                __builder5.AddComponentParameter(43, "Margin", Margin.Dense);
                                __builder5.AddComponentParameter(44, "Value", _userForEdit.Surname);
                                __builder5.AddComponentParameter(45, "ValueChanged",
                                        Microsoft.AspNetCore.Components.EventCallback.Factory.Create<string>(this,
                                            Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers
                                                .CreateInferredEventCallback(this,
                                                    __value => _userForEdit.Surname = __value, _userForEdit.Surname)));
                                __builder5.CloseComponent();
                            }));
                            __builder4.CloseComponent();
                            __builder4.AddMarkupContent(46, "\r\n\r\n                ");
                            __builder4.OpenComponent<DrasalixFormField>(47);
                            __builder4.AddAttribute(48, "ChildContent", (RenderFragment)(__builder5 =>
                            {
                                __builder5.OpenComponent<MudTextField<string>>(49);
                                // Bound like the name fields, so phone number errors and edits
                                // flow through `_userForEdit.PhoneNumber`.
                                __builder5.AddComponentParameter(50, "For", (System.Linq.Expressions.Expression<Func<string>>)(() => _userForEdit.PhoneNumber));
                                __builder5.AddComponentParameter(51, "Label", (string)_localizer["Phone Number"]);
                                __builder5.AddComponentParameter(52, "Variant", Variant.Outlined);
                                __builder5.AddComponentParameter(53, "Margin", Margin.Dense);
                                __builder5.AddComponentParameter(54, "Value", _userForEdit.PhoneNumber);
                                __builder5.AddComponentParameter(55, "ValueChanged",
                                        Microsoft.AspNetCore.Components.EventCallback.Factory.Create<string>(this,
                                            Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers
                                                .CreateInferredEventCallback(this,
                                                    __value => _userForEdit.PhoneNumber = __value,
                                                    _userForEdit.PhoneNumber)));
                                __builder5.CloseComponent();
                            }));
                            __builder4.CloseComponent();
                        }));
                        __builder3.CloseComponent();
                        __builder3.AddMarkupContent(56, "\r\n            ");
                        // The actions area holds one full-width button inside a form field with
                        // the `flex-1` class.
                        __builder3.OpenComponent<MudCardActions>(57);
                        __builder3.AddAttribute(58, "ChildContent", (RenderFragment)(__builder4 =>
                        {
                            __builder4.OpenComponent<DrasalixFormField>(59);
                            __builder4.AddComponentParameter(60, "Class", "flex-1");
                            __builder4.AddAttribute(61, "ChildContent", (RenderFragment)(__builder5 =>
                            {
                                __builder5.OpenComponent<MudButton>(62);
                                // `Submit` makes the click submit the enclosing form.
                                // `OnValidSubmit` fires only after the form's validation passes.
                                __builder5.AddComponentParameter(63, "ButtonType", ButtonType.Submit);
                                __builder5.AddComponentParameter(64, "Variant", Variant.Filled);
                                __builder5.AddComponentParameter(65, "Color", Color.Primary);
                                __builder5.AddComponentParameter(66, "FullWidth", true);
                                __builder5.AddAttribute(67, "ChildContent", (RenderFragment)(__builder6 =>
                                {
                                    __builder6.OpenComponent<MudText>(68);
                                    __builder6.AddAttribute(69, "ChildContent", (RenderFragment)(__builder7 =>
                                    {
                                        __builder7.AddContent(70, _localizer["Save"]);
                                    }));
                                    __builder6.CloseComponent();
                                }));
                                __builder5.CloseComponent();
                            }));
                            __builder4.CloseComponent();
                        }));
                        __builder3.CloseComponent();
                    }));
                    __builder2.CloseComponent();
                }));
            // Stores the rendered form instance in `_drasalixFormRef`, cast to the closed generic
            // type, so the submit handler can push errors into it.
            __builder.AddComponentReferenceCapture(71,
                __value => _drasalixFormRef = (DrasalixForm<GetCurrentUserForEditResponse>)__value);
            __builder.CloseComponent();
        }
    }


    /// <summary>
    /// Awaits the profile from the API. Blazor renders once while this is pending and again when it
    /// completes. On success the payload becomes the model and the form appears. On failure the
    /// errors are shown and the page stays blank, because nothing retries the load.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        var response = await _manageClient.GetUser();
        if (response.IsSuccessStatusCode)
        {
            _userForEdit = response.Payload;
        }
        else
        {
            _snackbarApiExceptionProvider.ShowErrors(response.ApiErrorResponse);
        }
    }

    /// <summary>
    /// Builds the command from the current model values; the email is never sent. On success the
    /// response payload is shown as a success snackbar, and the model keeps the edited values
    /// without reloading.
    /// </summary>
    private async Task OnValidSubmitHandler()
    {
        var command = new UpdateUserProfileCommand
        {
            Name = _userForEdit.Name,
            Surname = _userForEdit.Surname,
            PhoneNumber = _userForEdit.PhoneNumber
        };

        var response = await _manageClient.UpdateUserProfile(command);

        if (response.IsSuccessStatusCode)
        {
            _snackbar.Add(response.Payload, Severity.Success);
        }
        else
        {
            // Errors are first mapped onto the form's fields, so each invalid input shows its own
            // message, and are then also shown as snackbar notices.
            _drasalixFormRef.PopulateFormErrors(response.ApiErrorResponse);
            _snackbarApiExceptionProvider.ShowErrors(response.ApiErrorResponse);
        }
    }
}
