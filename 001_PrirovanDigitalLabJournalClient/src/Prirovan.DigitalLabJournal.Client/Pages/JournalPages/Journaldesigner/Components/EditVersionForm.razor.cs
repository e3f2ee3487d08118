/*
 * Renders the form for editing a journal version request and drives its submit and release
 * actions, building the Blazor render tree in C# rather than in Razor markup. Data types are
 * loaded once at initialization. They feed the validator given to the form, the column list and
 * the preview dialog. Every input writes straight into the shared JournalVersionRequest object,
 * and field changes reported by the form are passed back to the parent through
 * JournalVersionRequestChanged. Saving submits the form, while the optional release path validates
 * by hand, offers to default a missing Valid From date to today, and only then raises
 * OnEditAndRelease.
 */
using System.Linq.Expressions;
using System.Text.Json;
using FluentValidation;
using FluentValidation.TestHelper;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using MudBlazor;
using Prirovan.DigitalLabJournal.Application.DataTypes;
using Prirovan.DigitalLabJournal.Application.Journals;
using Prirovan.DigitalLabJournal.Application.JournalVersions.ColumnApi;
using Prirovan.DigitalLabJournal.Application.JournalVersions.EditJournalVersion;
using Prirovan.DigitalLabJournal.Client.Components;
using Prirovan.DigitalLabJournal.Client.Components.Forms;
using Prirovan.DigitalLabJournal.Client.Contracts.Managers;
using Prirovan.DigitalLabJournal.Client.Contracts.Services;
using Prirovan.DigitalLabJournal.Client.Helpers;
using Prirovan.DigitalLabJournal.Client.Infrastructure.DataTypes;
using Prirovan.DigitalLabJournal.Client.Infrastructure.JournalVersions;
using Prirovan.DigitalLabJournal.Client.Infrastructure.Provider;
using Prirovan.DigitalLabJournal.Client.Layouts;
using Prirovan.DigitalLabJournal.Client.Services;
using Prirovan.DigitalLabJournal.CrossCutting;
using ValidationResult = FluentValidation.Results.ValidationResult;

namespace Prirovan.DigitalLabJournal.Client.Pages.JournalPages.Journaldesigner.Components;

public class EditVersionForm : ComponentBase
{
    /// <summary>
    /// Filled by OnInitializedAsync and then shared by the validator factory, the column list and
    /// the preview dialog. It stays null until that load finishes.
    /// </summary>
    private List<DataTypeResponse>? _dataTypes;

    [CascadingParameter] private CancellationToken CancellationToken { get; set; }

    [Parameter] public IStringLocalizer Localizer { get; set; } = default!;

    [Parameter] public EditJournalVersionApiRequest JournalVersionRequest { get; set; } = default!;

    [Parameter] public EventCallback<EditJournalVersionApiRequest> JournalVersionRequestChanged { get; set; }

    [Parameter] public JournalResponse? Journal { get; set; }

    [Parameter] public EventCallback OnValidSubmit { get; set; }

    [Parameter] public EventCallback OnEditAndRelease { get; set; }

    [Parameter] public bool ReadOnlyForm { get; set; }

    [Parameter] public int VersionIndex { get; set; }

    [Parameter] public bool ShowReleaseButton { get; set; }

    /// <summary>
    /// Captured during rendering by BuildRenderTree. ApiExceptionFallback and
    /// HandleOnEditAndRelease dereference it with the null-forgiving operator, so they rely on the
    /// form having rendered at least once.
    /// </summary>
    private DrasalixForm<EditJournalVersionApiRequest>? _drasalixFormRef;
    /// <summary>
    /// Captured in BuildValidFromInput so that ConfirmValidFromDate can push an automatically
    /// chosen date into the visible input as well as into the model.
    /// </summary>
    private DateOnlyInput _dateOnlyInputRef = default!;

    /// <summary>
    /// Injected factory that builds the validator from a list of data types. It is called once, in
    /// OnInitializedAsync, after the types have been loaded.
    /// </summary>
    [Inject] private Func<IEnumerable<DataTypeResponse>, EditJournalVersionBasicValidator> _editJournalVersionBasicValidatorResolver { get; set; } = default!;
    private EditJournalVersionBasicValidator _editJournalVersionBasicValidator = default!;

    [Inject] private SnackbarManagerApiExceptionProvider _snackBarProvider { get; set; } = default!;
    [Inject] private JournalVersionsMapper _versionsMapper { get; set; } = default!;
    [Inject] private DataTypesManager _dataTypesManager { get; set; } = default!;
    [Inject] private IDialogService _dialogService { get; set; } = default!;
    [Inject] private NavigationHistory _navigationHistory { get; set; } = default!;
    [Inject] private NavigationManager _navigationManager { get; set; } = default!;
    [Inject] private ISnackbar _snackbar { get; set; } = default!;
    [Inject] private IBreadcrumbService _breadcrumbService { get; set; } = default!;
    [Inject] private ClientNavigationUrls _clientUrls { get; set; } = default!;
    [Inject] private IAppStateManager _appStateManager { get; set; } = default!;

    protected override async Task OnInitializedAsync()
    {
        await base.OnInitializedAsync();
        // Blazor renders once when this method yields at an incomplete await. The first
        // BuildRenderTree can therefore pass a null validator and null data types, and the render
        // that follows completion passes the loaded values. The validator is built only after
        // _dataTypes is filled, because the factory needs the list.
        _dataTypes = await _dataTypesManager.GetAll(CancellationToken);
        _editJournalVersionBasicValidator = _editJournalVersionBasicValidatorResolver(_dataTypes!);
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.OpenComponent<DrasalixForm<EditJournalVersionApiRequest>>(1);
        // The form receives the request object itself as its model, so every input below mutates
        // this same instance, not a copy.
        builder.AddComponentParameter(2, "FormModel", JournalVersionRequest);
        // OnValidSubmit is forwarded unchanged. The Save button is a submit button with no click
        // handler, so saving reaches the parent only through the form.
        builder.AddComponentParameter(3, "OnValidSubmit", EventCallback.Factory.Create(this, OnValidSubmit));
        builder.AddComponentParameter(4, "OnFieldChanged", EventCallback.Factory.Create<FieldChangedEventArgs>(this, OnFieldChangedHandler));
        builder.AddComponentParameter(5, "FormName", "AddJournalVersionForm");
        builder.AddComponentParameter(6, "Localizer", Localizer);
        builder.AddComponentParameter(7, "CustomValidator", _editJournalVersionBasicValidator);
        // Child content is a RenderFragment<EditContext>, which lets the builders below read
        // validation state and raise field notifications on the form's own context.
        builder.AddComponentParameter(8, "ChildContent", (RenderFragment<EditContext>)(context => formBuilder => BuildFormContent(formBuilder, context)));
        builder.AddComponentReferenceCapture(9, component => _drasalixFormRef = (DrasalixForm<EditJournalVersionApiRequest>)component);
        builder.CloseComponent();
        builder.CloseElement();
    }

    private void ValidFromChangedHandler(EditContext editContext, DateTimeOffset? createdAfter)
    {
        // The value is stored before the notification so that anything reacting to it sees the new
        // date. The field identifier is built by name on the context's model, so "ValidFrom" must
        // match the property name.
        JournalVersionRequest.ValidFrom = createdAfter;
        editContext.NotifyFieldChanged(editContext.Field("ValidFrom"));
    }

    private void JournalVersionColumnsChangedHandler(EditContext editContext)
    {
        // By the time this runs, the column list has already changed or replaced
        // JournalVersionRequest.Columns. This only raises the field-changed notification for
        // "Columns".
        editContext.NotifyFieldChanged(editContext.Field("Columns"));
    }

    private void OnFieldChangedHandler(FieldChangedEventArgs obj)
    {
        // Hands back the same request instance, so the parent gets the object this form mutates.
        // The returned task is not awaited.
        InvokeAsync(() => JournalVersionRequestChanged.InvokeAsync(JournalVersionRequest));
    }

    private async Task ShowPreviewForm()
    {
        // Passes the live request, so the preview reflects unsaved edits. Journal and _dataTypes
        // are null-forgiven, so both must be set before the Preview button is used.
        await VersionDesignerPreviewDialog.Create(_dialogService, Localizer, _versionsMapper,  JournalVersionRequest, Journal!, _dataTypes!, VersionIndex);
    }

    public void ApiExceptionFallback(ApiErrorResponse apiErrorResponse)
    {
        // Sends the API error response to two places: to the form through PopulateFormErrors and
        // to the snackbar provider through ShowError.
        _drasalixFormRef!.PopulateFormErrors(apiErrorResponse);
        _snackBarProvider.ShowError(apiErrorResponse);
    }

    private async Task HandleOnEditAndRelease()
    {
        // Validation runs by hand because the release button is not a submit button. On failure
        // the method returns before any dialog, and OnValidSubmit is never raised on this path.
        var isValid = _drasalixFormRef!.Validate();
        if (!isValid)
        {
            return;
        }

        var allowedToContinueFlow = await ConfirmValidFromDate();
        if (allowedToContinueFlow)
        {
            await OnEditAndRelease.InvokeAsync();
        }
    }

    /// <summary>
    /// Returns true without a dialog when ValidFrom is already set. Otherwise it asks the user, and
    /// only on confirmation writes today's date into both the model and the captured input. A
    /// declined dialog returns false and leaves ValidFrom null, which stops the release.
    /// </summary>
    private async Task<bool> ConfirmValidFromDate()
    {
        if (JournalVersionRequest.ValidFrom.HasValue)
        {
            return true;
        }

        // Date drops the time of day, so at 14:35 local time the value is midnight of the same
        // day. Assigning it to the DateTimeOffset? property converts it using the local offset.
        var currentDateTime = DateTimeOffset.Now.Date;
        var confirmationResult = await ConfirmDialog.Create(_dialogService,
            Localizer["'Valid From' new value confirmation"].Value,
            Localizer["Valid From does not have a value. It will be set to today '{0}' automatically. Do you want to continue?", currentDateTime.Date.ToShortDateString()].Value,
            Color.Success,
            Localizer["Yes, release for today"].Value);

        if (confirmationResult)
        {
            // No field-changed notification is raised here, so JournalVersionRequestChanged is not
            // invoked for this assignment.
            JournalVersionRequest.ValidFrom = currentDateTime;
            _dateOnlyInputRef.SetInnerValue(currentDateTime!);
        }

        return confirmationResult;
    }

    private void BuildFormContent(RenderTreeBuilder builder, EditContext context)
    {
        // The three papers use sequences 0, 10 and 20, and AddPaper uses up to sequence + 3, so
        // the gaps keep every call site's sequence numbers distinct.
        AddPaper(builder, 0, "d-flex flex-lg-row flex-column gap-lg-2 gap-0", settingsBuilder => BuildSettingsFields(settingsBuilder, context));
        AddPaper(builder, 10, "d-flex flex-column", contentBuilder => BuildDescriptionAndColumns(contentBuilder, context));
        AddPaper(builder, 20, "d-flex flex-lg-row flex-column gap-lg-2 gap-0", BuildButtons);
    }

    private void BuildSettingsFields(RenderTreeBuilder builder, EditContext context)
    {
        // Sequences step by 10 because AddFormField uses sequence + 1 and + 2. Each yes/no field
        // gets the current value as a snapshot, plus a setter that writes back into the request.
        AddFormField(builder, 0, "flex-1", fieldBuilder => BuildValidFromInput(fieldBuilder, context));
        AddFormField(builder, 10, "flex-1", BuildPreIntervalNotificationInput);
        AddFormField(builder, 20, "flex-1", BuildExecutionIntervalInput);
        AddFormField(builder, 30, "flex-1", fieldBuilder => AddYesNoField(fieldBuilder,
            Localizer["Redirect after adding an entry"].Value,
            ReadOnlyForm,
            () => JournalVersionRequest.RedirectAfterAddRow,
            JournalVersionRequest.RedirectAfterAddRow,
            value => JournalVersionRequest.RedirectAfterAddRow = value));
        AddFormField(builder, 40, "flex-1", fieldBuilder => AddYesNoField(fieldBuilder,
            Localizer["Show last inserted row"].Value,
            false,
            () => JournalVersionRequest.ShowLastInsertedRow,
            JournalVersionRequest.ShowLastInsertedRow,
            value => JournalVersionRequest.ShowLastInsertedRow = value));
    }

    private void BuildValidFromInput(RenderTreeBuilder builder, EditContext context)
    {
        // Only this input routes its change through ValidFromChangedHandler so that the context is
        // notified. The other inputs only set their property.
        var validFromField = context.Field("ValidFrom");
        builder.OpenComponent<DateOnlyInput>(0);
        builder.AddComponentParameter(1, "Value", JournalVersionRequest.ValidFrom);
        builder.AddComponentParameter(2, "ValueChanged", EventCallback.Factory.Create<DateTimeOffset?>(this, dateTimeOffset => ValidFromChangedHandler(context, dateTimeOffset)));
        builder.AddComponentParameter(3, "Label", Localizer["Valid From"].Value);
        builder.AddComponentParameter(4, "ShowApplyButton", false);
        builder.AddComponentParameter(5, "Clearable", !ReadOnlyForm);
        builder.AddComponentParameter(6, "Readonly", ReadOnlyForm);
        // ErrorText joins the context's messages for ValidFrom with "; ", so the two messages "A"
        // and "B" show as "A; B". Error is set whenever the field has any message.
        builder.AddComponentParameter(7, "ErrorText", string.Join("; ", context.GetValidationMessages(validFromField)));
        builder.AddComponentParameter(8, "Error", !context.IsValid(validFromField));
        builder.AddComponentReferenceCapture(9, component => _dateOnlyInputRef = (DateOnlyInput)component);
        builder.CloseComponent();
    }

    private void BuildPreIntervalNotificationInput(RenderTreeBuilder builder)
    {
        // The nullable int lets a cleared field store null in PreIntervalNotificationInDays. The
        // For expression ties the field to that property for validation messages.
        builder.OpenComponent<MudNumericField<int?>>(0);
        builder.AddComponentParameter(1, "Label", Localizer["Pre interval notification in days"].Value);
        builder.AddComponentParameter(2, "For", (Expression<Func<int?>>)(() => JournalVersionRequest.PreIntervalNotificationInDays));
        builder.AddComponentParameter(3, "Variant", Variant.Outlined);
        builder.AddComponentParameter(4, "Margin", Margin.Dense);
        builder.AddComponentParameter(5, "Required", false);
        builder.AddComponentParameter(6, "Clearable", !ReadOnlyForm);
        builder.AddComponentParameter(7, "ReadOnly", ReadOnlyForm);
        builder.AddComponentParameter(8, "Adornment", Adornment.End);
        builder.AddComponentParameter(9, "Value", JournalVersionRequest.PreIntervalNotificationInDays);
        builder.AddComponentParameter(10, "ValueChanged", EventCallback.Factory.Create<int?>(this, value => JournalVersionRequest.PreIntervalNotificationInDays = value));
        builder.CloseComponent();
    }

    private void BuildExecutionIntervalInput(RenderTreeBuilder builder)
    {
        // The cron string is written back exactly as the input emits it. ValueExpression names the
        // bound property, as Blazor input components expect alongside Value and ValueChanged.
        builder.OpenComponent<CronExpressionInput>(0);
        builder.AddComponentParameter(1, "Label", Localizer["Execution interval"].Value);
        builder.AddComponentParameter(2, "Required", false);
        builder.AddComponentParameter(3, "ReadOnly", false);
        builder.AddComponentParameter(4, "Value", JournalVersionRequest.ExecutionInterval);
        builder.AddComponentParameter(5, "ValueChanged", EventCallback.Factory.Create<string>(this, value => JournalVersionRequest.ExecutionInterval = value));
        builder.AddComponentParameter(6, "ValueExpression", (Expression<Func<string>>)(() => JournalVersionRequest.ExecutionInterval));
        builder.CloseComponent();
    }

    /// <summary>
    /// Wraps a MudRadioGroup&lt;bool&gt; in an outlined MudField. The disabled flag is applied both
    /// to the field and to each radio.
    /// </summary>
    private void AddYesNoField(RenderTreeBuilder builder, string label, bool disabled, Expression<Func<bool>> valueExpression, bool value, Action<bool> valueChanged)
    {
        builder.OpenComponent<MudField>(0);
        builder.AddComponentParameter(1, "Label", label);
        builder.AddComponentParameter(2, "Variant", Variant.Outlined);
        builder.AddComponentParameter(3, "Margin", Margin.Dense);
        builder.AddComponentParameter(4, "InnerPadding", false);
        builder.AddComponentParameter(5, "Disabled", disabled);
        builder.AddComponentParameter(6, "ChildContent", (RenderFragment)(groupBuilder =>
        {
            groupBuilder.OpenComponent<MudRadioGroup<bool>>(0);
            groupBuilder.AddComponentParameter(1, "For", valueExpression);
            groupBuilder.AddComponentParameter(2, "Class", "mud-input-required redirect-after-add-entry");
            groupBuilder.AddComponentParameter(3, "Value", value);
            // The callback is created with this component as receiver, so the component re-renders
            // after the setter runs and the group receives the new value on the next render.
            groupBuilder.AddComponentParameter(4, "ValueChanged", EventCallback.Factory.Create<bool>(this, valueChanged));
            groupBuilder.AddComponentParameter(5, "ChildContent", (RenderFragment)(radioBuilder =>
            {
                // AddRadio uses sequence through sequence + 5, so Yes and No start at 0 and 10 to
                // keep their ranges apart.
                AddRadio(radioBuilder, 0, true, Localizer["Yes"].Value, disabled);
                AddRadio(radioBuilder, 10, false, Localizer["No"].Value, disabled);
            }));
            groupBuilder.CloseComponent();
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// Sequence numbers come from the base passed in. With base 10, the radio uses 10 to 15.
    /// </summary>
    private static void AddRadio(RenderTreeBuilder builder, int sequence, bool value, string text, bool disabled)
    {
        builder.OpenComponent<MudRadio<bool>>(sequence);
        builder.AddComponentParameter(sequence + 1, "Value", value);
        builder.AddComponentParameter(sequence + 2, "Dense", true);
        builder.AddComponentParameter(sequence + 3, "Size", Size.Small);
        builder.AddComponentParameter(sequence + 4, "Disabled", disabled);
        builder.AddComponentParameter(sequence + 5, "ChildContent", (RenderFragment)(textBuilder => textBuilder.AddContent(0, text)));
        builder.CloseComponent();
    }

    private void BuildDescriptionAndColumns(RenderTreeBuilder builder, EditContext context)
    {
        // Both fields take the full width with bottom spacing. Sequences 0 and 10 leave room for
        // AddFormField's offsets.
        AddFormField(builder, 0, "flex-grow-1 mb-6", BuildDescriptionInput);
        AddFormField(builder, 10, "flex-grow-1 mb-6", fieldBuilder => BuildColumnsField(fieldBuilder, context));
    }

    private void BuildDescriptionInput(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudTextField<string>>(0);
        builder.AddComponentParameter(1, "Label", Localizer["Description"].Value);
        builder.AddComponentParameter(2, "For", (Expression<Func<string>>)(() => JournalVersionRequest.Description));
        builder.AddComponentParameter(3, "Lines", 4);
        builder.AddComponentParameter(4, "MaxLines", 4);
        builder.AddComponentParameter(5, "AutoGrow", true);
        builder.AddComponentParameter(6, "Variant", Variant.Outlined);
        builder.AddComponentParameter(7, "Margin", Margin.Dense);
        builder.AddComponentParameter(8, "Immediate", true);
        builder.AddComponentParameter(9, "FullWidth", true);
        builder.AddComponentParameter(10, "Clearable", !ReadOnlyForm);
        builder.AddComponentParameter(11, "ReadOnly", ReadOnlyForm);
        builder.AddComponentParameter(12, "Value", JournalVersionRequest.Description);
        builder.AddComponentParameter(13, "ValueChanged", EventCallback.Factory.Create<string>(this, value => JournalVersionRequest.Description = value));
        builder.CloseComponent();
    }

    /// <summary>
    /// The column list receives the current Columns list and two callbacks: one replaces the list
    /// on the request, and the other raises the "Columns" field notification. The field is greyed
    /// out, and the list is told to be read-only, when ReadOnlyForm is set.
    /// </summary>
    private void BuildColumnsField(RenderTreeBuilder builder, EditContext context)
    {
        builder.OpenComponent<MudField>(0);
        builder.AddComponentParameter(1, "Label", Localizer["Columns"].Value);
        builder.AddComponentParameter(2, "Variant", Variant.Outlined);
        builder.AddComponentParameter(3, "Margin", Margin.Dense);
        builder.AddComponentParameter(4, "InnerPadding", true);
        builder.AddComponentParameter(5, "Disabled", ReadOnlyForm);
        builder.AddComponentParameter(6, "ChildContent", (RenderFragment)(columnsBuilder =>
        {
            columnsBuilder.OpenComponent<VersionDesignerColumnList>(0);
            columnsBuilder.AddComponentParameter(1, "DataTypes", _dataTypes);
            columnsBuilder.AddComponentParameter(2, "JournalVersionColumnsChanged", EventCallback.Factory.Create(this, () => JournalVersionColumnsChangedHandler(context)));
            columnsBuilder.AddComponentParameter(3, "ReadOnlyForm", ReadOnlyForm);
            columnsBuilder.AddComponentParameter(4, "Localizer", Localizer);
            columnsBuilder.AddComponentParameter(5, "JournalVersionColumnsRequest", JournalVersionRequest.Columns);
            columnsBuilder.AddComponentParameter(6, "JournalVersionColumnsRequestChanged", EventCallback.Factory.Create<List<ColumnApiRequest>>(this, value => JournalVersionRequest.Columns = value));
            columnsBuilder.CloseComponent();

            // Starts at sequence 7 because the column list above uses 0 to 6. It shows whatever
            // messages the context holds for Columns.
            columnsBuilder.OpenComponent<ValidationMessage<List<ColumnApiRequest>>>(7);
            columnsBuilder.AddComponentParameter(8, "For", (Expression<Func<List<ColumnApiRequest>>>)(() => JournalVersionRequest.Columns));
            columnsBuilder.CloseComponent();
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// Only Save is a submit button. Preview is set as a plain button so clicking it does not
    /// submit. The release button is rendered only when ShowReleaseButton is true.
    /// </summary>
    private void BuildButtons(RenderTreeBuilder builder)
    {
        AddFormField(builder, 0, "flex-1", fieldBuilder => AddButton(fieldBuilder,
            ButtonType.Button,
            Color.Default,
            DrasalixIcons.Preview,
            Localizer["Preview add entry to this version"].Value,
            EventCallback.Factory.Create<MouseEventArgs>(this, ShowPreviewForm)));
        AddFormField(builder, 10, "flex-1", fieldBuilder => AddButton(fieldBuilder,
            ButtonType.Submit,
            Color.Success,
            DrasalixIcons.Edit,
            Localizer["Save"].Value,
            null));

        if (ShowReleaseButton)
        {
            // A null button type leaves MudButton's own default in place. Validation for this path
            // happens in HandleOnEditAndRelease instead.
            AddFormField(builder, 20, "flex-1", fieldBuilder => AddButton(fieldBuilder,
                null,
                Color.Tertiary,
                DrasalixIcons.Release,
                Localizer["Save and release"].Value,
                EventCallback.Factory.Create<MouseEventArgs>(this, HandleOnEditAndRelease)));
        }
    }

    /// <summary>
    /// ButtonType and OnClick are added only when they are given, so omitted ones keep the
    /// component defaults. Their sequence numbers 2 and 5 are fixed even when skipped, which keeps
    /// the render tree diff stable between renders.
    /// </summary>
    private static void AddButton(RenderTreeBuilder builder, ButtonType? buttonType, Color color, string icon, string text, EventCallback<MouseEventArgs>? onClick)
    {
        builder.OpenComponent<MudButton>(0);
        builder.AddComponentParameter(1, "Variant", Variant.Filled);
        if (buttonType.HasValue)
        {
            builder.AddComponentParameter(2, "ButtonType", buttonType.Value);
        }
        builder.AddComponentParameter(3, "Color", color);
        builder.AddComponentParameter(4, "FullWidth", true);
        if (onClick.HasValue)
        {
            builder.AddComponentParameter(5, "OnClick", onClick.Value);
        }
        builder.AddComponentParameter(6, "ChildContent", (RenderFragment)(contentBuilder =>
        {
            contentBuilder.OpenComponent<MudIcon>(0);
            contentBuilder.AddComponentParameter(1, "Icon", icon);
            contentBuilder.CloseComponent();

            contentBuilder.OpenComponent<MudText>(2);
            contentBuilder.AddComponentParameter(3, "ChildContent", (RenderFragment)(textBuilder => textBuilder.AddContent(0, text)));
            contentBuilder.CloseComponent();
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// Uses the caller's base through base + 2, so callers must space their bases at least three
    /// apart.
    /// </summary>
    private static void AddFormField(RenderTreeBuilder builder, int sequence, string cssClass, RenderFragment content)
    {
        builder.OpenComponent<DrasalixFormField>(sequence);
        builder.AddComponentParameter(sequence + 1, "Class", cssClass);
        builder.AddComponentParameter(sequence + 2, "ChildContent", content);
        builder.CloseComponent();
    }

    /// <summary>
    /// Uses the caller's base through base + 3. Elevation 0 renders the paper without a shadow, so
    /// it serves only as a styled container for the class passed in.
    /// </summary>
    private static void AddPaper(RenderTreeBuilder builder, int sequence, string cssClass, RenderFragment content)
    {
        builder.OpenComponent<MudPaper>(sequence);
        builder.AddComponentParameter(sequence + 1, "Elevation", 0);
        builder.AddComponentParameter(sequence + 2, "Class", cssClass);
        builder.AddComponentParameter(sequence + 3, "ChildContent", content);
        builder.CloseComponent();
    }
}
