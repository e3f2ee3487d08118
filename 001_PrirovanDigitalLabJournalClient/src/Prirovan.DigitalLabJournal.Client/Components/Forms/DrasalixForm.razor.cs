/*
 * A generic Blazor form component that builds an EditForm around one EditContext it owns and
 * renders a FluentValidation validator, a mandatory hint, a paper container holding the caller's
 * content and an optional validation summary. OnInitialized creates the context and a
 * ValidationMessageStore and subscribes to field changes and validation requests, which clear
 * stored messages. Any field change marks the form dirty. After the first render, a
 * location-changing handler asks for confirmation before leaving a dirty form. Callers use the
 * public methods to validate, push API errors, reset the model or set the dirty flag directly.
 */
using Blazored.FluentValidation;
using FluentValidation;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Routing;
using Microsoft.Extensions.Localization;
using MudBlazor;
using Prirovan.DigitalLabJournal.Client.Contracts.Managers;
using Prirovan.DigitalLabJournal.Client.Contracts.Services;
using Prirovan.DigitalLabJournal.Client.Helpers;
using Prirovan.DigitalLabJournal.Client.Services;
using Prirovan.DigitalLabJournal.Client.Shared;
using Prirovan.DigitalLabJournal.CrossCutting;

namespace Prirovan.DigitalLabJournal.Client.Components.Forms;

/// <summary>
/// The new() constraint lets ResetForm build an empty model.
/// </summary>
public class DrasalixForm<T> : ComponentBase, IDisposable where T : new()
{
    private EditContext _editContext;
    private IDisposable _registration;
    /// <summary>
    /// Becomes true on the first field change; only ManuallySetFormChanged sets it back, and
    /// ResetForm leaves it as is.
    /// </summary>
    private bool _formChanged;
    /// <summary>
    /// Holds messages added by PopulateFormErrors; ResetForm replaces it together with the context.
    /// </summary>
    private ValidationMessageStore _messageStore;


    [Parameter] public T FormModel { get; set; }
    [Parameter] public EventCallback<T> FormModelChanged { get; set; }
    [Parameter] public string FormName { get; set; }
    [Parameter] public RenderFragment<EditContext> ChildContent { get; set; }
    [Parameter] public EventCallback OnValidSubmit { get; set; }

    [Parameter] 
    public EventCallback<FieldChangedEventArgs> OnFieldChanged { get; set; }
    
    [Parameter] public IStringLocalizer Localizer { get; set; }

    [Parameter] public IValidator CustomValidator { get; set; }
    [Parameter] public bool ShowValidationSummary { get; set; } = true;

    #region Dependency Injection

    [Inject] private NavigationManager _navigationManager { get; set; }
    [Inject] private NavigationHistory _navigationHistory { get; set; }
    [Inject] private ISnackbar _snackbar { get; set; }
    [Inject] private IDialogService _dialogService { get; set; }
    [Inject] private IBreadcrumbService _breadcrumbService { get; set; }
    [Inject] private ClientNavigationUrls _clientUrls { get; set; }
    [Inject] private IAppStateManager _appStateManager { get; set; }

    #endregion

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<EditForm>(0);
        // Passing the owned context instead of a model makes EditForm use the context whose events
        // this class handles.
        builder.AddComponentParameter(1, nameof(EditForm.EditContext), _editContext);
        builder.AddComponentParameter(2, nameof(EditForm.OnValidSubmit),
            EventCallback.Factory.Create<EditContext>(this, OnValidSubmit));
        builder.AddComponentParameter(3, nameof(EditForm.FormName), FormName);
        builder.AddComponentParameter(4, nameof(EditForm.ChildContent),
            (RenderFragment<EditContext>)(context => formBuilder =>
            {
                formBuilder.OpenComponent<FluentValidationValidator>(5);
                formBuilder.AddComponentParameter(6, nameof(FluentValidationValidator.Validator), CustomValidator);
                formBuilder.CloseComponent();

                formBuilder.OpenComponent<MandatoryHint>(8);
                formBuilder.CloseComponent();

                formBuilder.OpenComponent<MudPaper>(10);
                formBuilder.AddComponentParameter(11, nameof(MudPaper.Elevation), 0);
                formBuilder.AddComponentParameter(12, nameof(MudPaper.ChildContent),
                    (RenderFragment)(paperBuilder => paperBuilder.AddContent(13, ChildContent(_editContext))));
                formBuilder.CloseComponent();

                if (ShowValidationSummary)
                {
                    formBuilder.OpenComponent<DrasalixValidationSummary>(14);
                    formBuilder.CloseComponent();
                }
            }));
        builder.CloseComponent();
    }

    protected override void OnInitialized()
    {
        base.OnInitialized();
        // FormModel must be set before initialization, because EditContext rejects a null model.
        _editContext = new EditContext(FormModel);
        _editContext.OnFieldChanged += OnFieldChangedHandler;
        _editContext.OnValidationRequested += OnValidationRequestedHandler;
        _messageStore = new ValidationMessageStore(_editContext);
        _editContext.NotifyValidationStateChanged();
    }


    /// <summary>
    /// Registered once after the first render and released in Dispose.
    /// </summary>
    protected override void OnAfterRender(bool firstRender)
    {
        if (firstRender)
            _registration =
                _navigationManager.RegisterLocationChangingHandler(OnLocationChangingHandler);
    }

    private async ValueTask OnLocationChangingHandler(LocationChangingContext locationChangingContext)
    {
        // Navigation is blocked only when the form is dirty, the history state is not
        // "IgnoreConfirmation" and the user declines the dialog; navigating with that state skips
        // the prompt.
        if (_formChanged)
            if (locationChangingContext?.HistoryEntryState != "IgnoreConfirmation")
                if (!await ShowLeaveFormConfirmDialog())
                    locationChangingContext?.PreventNavigation();

        await ValueTask.CompletedTask;
    }


    private void OnFieldChangedHandler(object sender, FieldChangedEventArgs args)
    {
        // Removes only this store's messages for the edited field, so a server error disappears
        // once the user changes that field.
        _messageStore.Clear(args.FieldIdentifier);
        // Not awaited, so the handler does not wait for the callback to finish.
        OnFieldChanged.InvokeAsync(args);
        if (!_formChanged) _formChanged = true;
    }

    private void OnValidationRequestedHandler(object sender, ValidationRequestedEventArgs args)
    {
        _messageStore.Clear();
    }

    private async Task<bool> ShowLeaveFormConfirmDialog()
    {
        return await ConfirmDialog.Create(_dialogService,
            Localizer["Leaving confirmation"],
            Localizer["The form has been changed, and leaving will lead to lost entered data. Are you sure to leave?"],
            Color.Success,
            Localizer["Yes"]);
    }

    public void NotifyFieldChanged(string fieldName)
    {
        if (string.IsNullOrEmpty(fieldName))
            return;
        // Field builds an identifier on the current model, so the name must match a FormModel
        // property; the notification goes through OnFieldChangedHandler and marks the form dirty.
        _editContext.NotifyFieldChanged(_editContext.Field(fieldName));
    }

    public bool Validate()
    {
        // Validation requests first run OnValidationRequestedHandler, which clears server
        // messages, so the result reflects only the validators.
        return _editContext.Validate();
    }

    public void ManuallySetFormChanged(bool value)
    {
        _formChanged = value;
    }
    

    /// <summary>
    /// Field errors are keyed by name on the model; otherwise one message is keyed on the response
    /// object with a space-prefixed field name, for example ErrorMessage "Timeout" gives field "
    /// Timeout", so it matches no model field but still appears in the summary.
    /// </summary>
    public void PopulateFormErrors(ApiErrorResponse apiErrorResponse)
    {
        _messageStore.Clear();
        if (apiErrorResponse?.ValidationErrors != null)
            foreach (var error in apiErrorResponse.ValidationErrors)
                _messageStore.Add(_editContext.Field(error.Name), error.Reason);
        else if (!string.IsNullOrEmpty(apiErrorResponse.ErrorMessage))
            _messageStore.Add(new FieldIdentifier(apiErrorResponse, $" {apiErrorResponse.ErrorMessage}"), apiErrorResponse.ErrorMessage ?? "");
        else
            _messageStore.Add(new FieldIdentifier(apiErrorResponse, $" {apiErrorResponse.Title}"), apiErrorResponse.Title ?? "");
        _editContext.NotifyValidationStateChanged();
    }


    /// <summary>
    /// FormModelChanged is not raised, so a bound parent keeps its old model; old handlers are
    /// detached so the discarded context no longer calls into this component.
    /// </summary>
    public void ResetForm()
    {
        FormModel = new T();
        _messageStore.Clear();
        _editContext.OnFieldChanged -= OnFieldChangedHandler;
        _editContext.OnValidationRequested -= OnValidationRequestedHandler;
        _editContext = new EditContext(FormModel);
        _editContext.OnFieldChanged += OnFieldChangedHandler;
        _editContext.OnValidationRequested += OnValidationRequestedHandler;
        _messageStore = new ValidationMessageStore(_editContext);
    }

    /// <summary>
    /// _registration stays null if the component never rendered, hence the null check.
    /// </summary>
    void IDisposable.Dispose()
    {
        _editContext.OnFieldChanged -= OnFieldChangedHandler;
        _editContext.OnValidationRequested -= OnValidationRequestedHandler;

        _registration?.Dispose();
    }
}
