/*
 * Renders the form for adding a new journal version, binding each input directly to the
 * JournalVersionRequest model and reporting edits back to the parent through
 * JournalVersionRequestChanged. On initialization it loads all data types, which feed the column
 * designer, the preview dialog and the validator built from them. The render tree wraps three
 * MudPaper panels (settings, description and columns, action buttons) inside a DrasalixForm. The
 * form's EditContext is threaded into each builder method so fields can read validation state and
 * raise change notifications. The Add button submits through the form to the parent's
 * OnValidSubmit. Add and release validates explicitly, asks for confirmation when ValidFrom is
 * empty, then raises OnAddAndRelease, and the parent reports server errors back through
 * ApiExceptionFallback.
 */
using System.Linq.Expressions;
using FluentValidation;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using MudBlazor;
using Prirovan.DigitalLabJournal.Application.DataTypes;
using Prirovan.DigitalLabJournal.Application.JournalVersions.AddJournalVersion;
using Prirovan.DigitalLabJournal.Application.JournalVersions.ColumnApi;
using Prirovan.DigitalLabJournal.Application.Journals;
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

namespace Prirovan.DigitalLabJournal.Client.Pages.JournalPages.Journaldesigner.Components
{
    /// <summary>
    /// Written as a ComponentBase with a hand-built render tree instead of markup, so every frame
    /// below carries a literal sequence number.
    /// </summary>
    public class AddVersionForm : ComponentBase
    {
        /// <summary>
        /// Cascaded token, used here only when loading data types in OnInitializedAsync.
        /// </summary>
        [CascadingParameter] protected CancellationToken CancellationToken { get; set; }
        /// <summary>
        /// Factory that builds the validator for a given set of data types; invoked once in
        /// OnInitializedAsync after the types are loaded.
        /// </summary>
        [Inject] private Func<IEnumerable<DataTypeResponse>, AddJournalVersionBasicValidator> _addJournalVersionBasicValidatorResolver { get; set; } = null!;
        [Inject] private SnackbarManagerApiExceptionProvider _snackBarProvider { get; set; } = null!;
        [Inject] private JournalVersionsMapper _versionsMapper { get; set; } = null!;
        [Inject] private DataTypesManager _dataTypesManager { get; set; } = null!;
        [Inject] private IDialogService _dialogService { get; set; }= null!;
        [Inject] private NavigationHistory _navigationHistory { get; set; } = null!;
        [Inject] private NavigationManager _navigationManager { get; set; } = null!;
        [Inject] private ISnackbar _snackbar { get; set; } = null!;
        [Inject] private IBreadcrumbService _breadcrumbService { get; set; } = null!;
        [Inject] private ClientNavigationUrls _clientUrls { get; set; } = null!;
        [Inject] private IAppStateManager _appStateManager { get; set; } = null!;

        /// <summary>
        /// Localizer for all labels, also handed to the form, the column list and both dialogs.
        /// </summary>
        [Parameter, EditorRequired] public IStringLocalizer Localizer { get; set; } = null!;
        /// <summary>
        /// Model edited in place by every input; after each field change the same instance is
        /// passed back through JournalVersionRequestChanged, so the parent sees the mutations
        /// through its own reference.
        /// </summary>
        [Parameter, EditorRequired] public AddJournalVersionApiRequest JournalVersionRequest { get; set; } = null!;
        /// <summary>
        /// Raised from OnFieldChangedHandler with the already mutated request.
        /// </summary>
        [Parameter] public EventCallback<AddJournalVersionApiRequest> JournalVersionRequestChanged { get; set; }
        /// <summary>
        /// Used only when opening the preview dialog.
        /// </summary>
        [Parameter, EditorRequired] public JournalResponse Journal { get; set; } = null!;
        /// <summary>
        /// Forwarded to the form for the submit-type Add button; this component never invokes it
        /// itself.
        /// </summary>
        [Parameter] public EventCallback OnValidSubmit { get; set; }
        /// <summary>
        /// Raised only after the form validates and, if ValidFrom was empty, the user has accepted
        /// today's date.
        /// </summary>
        [Parameter] public EventCallback OnAddAndRelease { get; set; }
        /// <summary>
        /// Assigned in OnInitializedAsync; passed to the column list, the validator factory and the
        /// preview dialog.
        /// </summary>
        private List<DataTypeResponse> _dataTypes = null!;
        /// <summary>
        /// Captured by the render tree and null until the first render, so ApiExceptionFallback and
        /// OnAddAndReleaseHandler depend on the form having rendered.
        /// </summary>
        private DrasalixForm<AddJournalVersionApiRequest>? _drasalixFormRef;
        /// <summary>
        /// Held so ConfirmValidFromDate can push an auto-filled date into the visible input.
        /// </summary>
        private DateOnlyInput? _dateOnlyInputRef;
        private AddJournalVersionBasicValidator _addJournalVersionBasicValidator = null!;

        /// <summary>
        /// Sequence numbers are fixed literals so the diff can match frames across renders; the
        /// nested fragments continue one numbering instead of restarting, and changing them alters
        /// how frames are matched.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.OpenComponent<DrasalixForm<AddJournalVersionApiRequest>>(2);
            // The form receives the same instance the inputs write to, so the form's model and the
            // bound values stay one object.
            builder.AddComponentParameter(3, "FormModel", JournalVersionRequest);
            // Wraps the parent's callback with this component as receiver, so this component
            // re-renders after the handler runs.
            builder.AddComponentParameter(4, "OnValidSubmit", EventCallback.Factory.Create(this, OnValidSubmit));
            // Receives the form's field-changed events, which OnFieldChangedHandler turns into a
            // JournalVersionRequestChanged notification.
            builder.AddComponentParameter(5, "OnFieldChanged", EventCallback.Factory.Create<FieldChangedEventArgs>(this, OnFieldChangedHandler));
            builder.AddComponentParameter(6, "FormName", "AddJournalVersionForm");
            builder.AddComponentParameter(7, "Localizer", Localizer);
            // Cast to FluentValidation's non-generic IValidator to match the parameter; this is
            // the validator built from the loaded data types.
            builder.AddComponentParameter(8, "CustomValidator", (IValidator)_addJournalVersionBasicValidator);
            // The form hands its EditContext to this fragment, which passes it down to the builder
            // methods so fields can query validation messages and notify changes.
            builder.AddAttribute(9, "ChildContent", (RenderFragment<EditContext>)(context => formBuilder => BuildFormContent(formBuilder, context)));
            // Sequence 203 lies above every number used in the nested builders.
            builder.AddComponentReferenceCapture(203, value => _drasalixFormRef = (DrasalixForm<AddJournalVersionApiRequest>)value);
            builder.CloseComponent();
            builder.CloseElement();
        }

        /// <summary>
        /// Lays out the settings row, the description and columns block, and the button row; the
        /// row panels stack vertically below the lg breakpoint.
        /// </summary>
        private void BuildFormContent(RenderTreeBuilder builder, EditContext context)
        {
            builder.OpenComponent<MudPaper>(10);
            builder.AddComponentParameter(11, "Elevation", 0);
            builder.AddComponentParameter(12, "Class", "d-flex flex-lg-row flex-column gap-lg-2 gap-0");
            builder.AddAttribute(13, "ChildContent", (RenderFragment)(settingsBuilder => BuildSettingsFields(settingsBuilder, context)));
            builder.CloseComponent();

            builder.OpenComponent<MudPaper>(110);
            builder.AddComponentParameter(111, "Elevation", 0);
            builder.AddComponentParameter(112, "Class", "d-flex flex-column");
            builder.AddAttribute(113, "ChildContent", (RenderFragment)(descriptionBuilder => BuildDescriptionFields(descriptionBuilder, context)));
            builder.CloseComponent();

            builder.OpenComponent<MudPaper>(150);
            builder.AddComponentParameter(151, "Elevation", 0);
            builder.AddComponentParameter(152, "Class", "d-flex flex-lg-row flex-column gap-lg-2 gap-0");
            // The button row needs no EditContext, so the method group is used directly as the
            // fragment.
            builder.AddAttribute(153, "ChildContent", (RenderFragment)BuildActionButtons);
            builder.CloseComponent();
        }

        /// <summary>
        /// Builds the five settings inputs; each writes straight into JournalVersionRequest from
        /// its ValueChanged callback.
        /// </summary>
        private void BuildSettingsFields(RenderTreeBuilder builder, EditContext context)
        {
            builder.OpenComponent<DrasalixFormField>(14);
            builder.AddComponentParameter(15, "Class", "flex-1");
            builder.AddAttribute(16, "ChildContent", (RenderFragment)(fieldBuilder =>
            {
                // DateOnlyInput gets no For or ValueExpression, so its error state is computed by
                // hand from this field identifier.
                FieldIdentifier validFromField = context.Field(nameof(AddJournalVersionApiRequest.ValidFrom));
                fieldBuilder.OpenComponent<DateOnlyInput>(17);
                fieldBuilder.AddComponentParameter(18, "Value", JournalVersionRequest.ValidFrom);
                // Routed through ValidFromChangedHandler rather than a plain assignment so the
                // EditContext learns of the change and revalidates ValidFrom.
                fieldBuilder.AddComponentParameter(19, "ValueChanged", EventCallback.Factory.Create<DateTimeOffset?>(this, dateTimeOffset => ValidFromChangedHandler(context, dateTimeOffset)));
                fieldBuilder.AddComponentParameter(20, "Label", (string)Localizer["Valid From"]);
                fieldBuilder.AddComponentParameter(21, "ShowApplyButton", false);
                fieldBuilder.AddComponentParameter(22, "Clearable", true);
                // All messages for ValidFrom are joined: two messages "A" and "B" become "A; B",
                // and none yields an empty string.
                fieldBuilder.AddComponentParameter(23, "ErrorText", string.Join("; ", context.GetValidationMessages(validFromField)));
                // True as soon as any validation message exists for ValidFrom, false while there
                // are none.
                fieldBuilder.AddComponentParameter(24, "Error", !context.IsValid(validFromField));
                // Recaptured whenever the field renders; ConfirmValidFromDate uses it after at
                // least one render.
                fieldBuilder.AddComponentReferenceCapture(25, value => _dateOnlyInputRef = (DateOnlyInput)value);
                fieldBuilder.CloseComponent();
            }));
            builder.CloseComponent();

            builder.OpenComponent<DrasalixFormField>(27);
            builder.AddComponentParameter(28, "Class", "flex-1");
            builder.AddAttribute(29, "ChildContent", (RenderFragment)(fieldBuilder =>
            {
                fieldBuilder.OpenComponent<MudNumericField<int?>>(30);
                fieldBuilder.AddComponentParameter(31, "Label", (string)Localizer["Pre interval notification in days"]);
                // The For expression ties the numeric field to the model property so validation
                // messages for it appear on the field.
                fieldBuilder.AddComponentParameter(32, "For", (Expression<Func<int?>>)(() => JournalVersionRequest.PreIntervalNotificationInDays));
                fieldBuilder.AddComponentParameter(33, "Variant", Variant.Outlined);
                fieldBuilder.AddComponentParameter(34, "Margin", Margin.Dense);
                fieldBuilder.AddComponentParameter(35, "Required", false);
                // Immediate pushes the value on each keystroke rather than on blur.
                fieldBuilder.AddComponentParameter(36, "Immediate", true);
                fieldBuilder.AddComponentParameter(37, "Adornment", Adornment.End);
                fieldBuilder.AddComponentParameter(38, "Value", JournalVersionRequest.PreIntervalNotificationInDays);
                // Clearing the field writes null, which the int? property accepts.
                fieldBuilder.AddComponentParameter(39, "ValueChanged", EventCallback.Factory.Create<int?>(this, value => JournalVersionRequest.PreIntervalNotificationInDays = value));
                fieldBuilder.CloseComponent();
            }));
            builder.CloseComponent();

            builder.OpenComponent<DrasalixFormField>(41);
            builder.AddComponentParameter(42, "Class", "flex-1");
            builder.AddAttribute(43, "ChildContent", (RenderFragment)(fieldBuilder =>
            {
                // Required is false only at the input level; any rule on the interval string comes
                // from the validator.
                fieldBuilder.OpenComponent<CronExpressionInput>(44);
                fieldBuilder.AddComponentParameter(45, "Label", (string)Localizer["Execution interval"]);
                fieldBuilder.AddComponentParameter(46, "Required", false);
                fieldBuilder.AddComponentParameter(47, "ReadOnly", false);
                fieldBuilder.AddComponentParameter(48, "Value", JournalVersionRequest.ExecutionInterval);
                fieldBuilder.AddComponentParameter(49, "ValueChanged", EventCallback.Factory.Create<string>(this, value => JournalVersionRequest.ExecutionInterval = value));
                // ValueExpression identifies the model property for the cron input, as For does
                // for the MudBlazor fields.
                fieldBuilder.AddComponentParameter(50, "ValueExpression", (Expression<Func<string>>)(() => JournalVersionRequest.ExecutionInterval));
                fieldBuilder.CloseComponent();
            }));
            builder.CloseComponent();

            // This and the next radio group follow one pattern: a group bound to one boolean of
            // the request, with a Yes radio for true and a No radio for false.
            builder.OpenComponent<DrasalixFormField>(52);
            builder.AddComponentParameter(53, "Class", "flex-1");
            builder.AddAttribute(54, "ChildContent", (RenderFragment)(fieldBuilder =>
            {
                fieldBuilder.OpenComponent<MudField>(55);
                fieldBuilder.AddComponentParameter(56, "Label", (string)Localizer["Redirect after adding an entry"]);
                fieldBuilder.AddComponentParameter(57, "Variant", Variant.Outlined);
                fieldBuilder.AddComponentParameter(58, "Margin", Margin.Dense);
                fieldBuilder.AddComponentParameter(59, "InnerPadding", false);
                fieldBuilder.AddAttribute(60, "ChildContent", (RenderFragment)(groupBuilder =>
                {
                    groupBuilder.OpenComponent<MudRadioGroup<bool>>(61);
                    // For binds the group to RedirectAfterAddRow so validation messages for that
                    // property attach to it.
                    groupBuilder.AddComponentParameter(62, "For", (Expression<Func<bool>>)(() => JournalVersionRequest.RedirectAfterAddRow));
                    groupBuilder.AddComponentParameter(63, "Class", "mud-input-required redirect-after-add-entry");
                    groupBuilder.AddComponentParameter(64, "Value", JournalVersionRequest.RedirectAfterAddRow);
                    groupBuilder.AddComponentParameter(65, "ValueChanged", EventCallback.Factory.Create<bool>(this, value => JournalVersionRequest.RedirectAfterAddRow = value));
                    groupBuilder.AddAttribute(66, "ChildContent", (RenderFragment)(radioBuilder =>
                    {
                        radioBuilder.OpenComponent<MudRadio<bool>>(67);
                        radioBuilder.AddComponentParameter(68, "Value", true);
                        radioBuilder.AddComponentParameter(69, "Dense", true);
                        radioBuilder.AddComponentParameter(70, "Size", Size.Small);
                        radioBuilder.AddAttribute(71, "ChildContent", (RenderFragment)(textBuilder => textBuilder.AddContent(72, (string)Localizer["Yes"])));
                        radioBuilder.CloseComponent();

                        radioBuilder.OpenComponent<MudRadio<bool>>(74);
                        radioBuilder.AddComponentParameter(75, "Value", false);
                        radioBuilder.AddComponentParameter(76, "Dense", true);
                        radioBuilder.AddComponentParameter(77, "Size", Size.Small);
                        radioBuilder.AddAttribute(78, "ChildContent", (RenderFragment)(textBuilder => textBuilder.AddContent(79, (string)Localizer["No"])));
                        radioBuilder.CloseComponent();
                    }));
                    groupBuilder.CloseComponent();
                }));
                fieldBuilder.CloseComponent();
            }));
            builder.CloseComponent();

            builder.OpenComponent<DrasalixFormField>(81);
            builder.AddComponentParameter(82, "Class", "flex-1");
            builder.AddAttribute(83, "ChildContent", (RenderFragment)(fieldBuilder =>
            {
                fieldBuilder.OpenComponent<MudField>(84);
                fieldBuilder.AddComponentParameter(85, "Label", (string)Localizer["Show last inserted row"]);
                fieldBuilder.AddComponentParameter(86, "Variant", Variant.Outlined);
                fieldBuilder.AddComponentParameter(87, "Margin", Margin.Dense);
                fieldBuilder.AddComponentParameter(88, "InnerPadding", false);
                fieldBuilder.AddAttribute(89, "ChildContent", (RenderFragment)(groupBuilder =>
                {
                    groupBuilder.OpenComponent<MudRadioGroup<bool>>(90);
                    groupBuilder.AddComponentParameter(91, "For", (Expression<Func<bool>>)(() => JournalVersionRequest.ShowLastInsertedRow));
                    // Same CSS classes as the redirect group, so both groups render alike.
                    groupBuilder.AddComponentParameter(92, "Class", "mud-input-required redirect-after-add-entry");
                    groupBuilder.AddComponentParameter(93, "Value", JournalVersionRequest.ShowLastInsertedRow);
                    groupBuilder.AddComponentParameter(94, "ValueChanged", EventCallback.Factory.Create<bool>(this, value => JournalVersionRequest.ShowLastInsertedRow = value));
                    groupBuilder.AddAttribute(95, "ChildContent", (RenderFragment)(radioBuilder =>
                    {
                        radioBuilder.OpenComponent<MudRadio<bool>>(96);
                        radioBuilder.AddComponentParameter(97, "Value", true);
                        radioBuilder.AddComponentParameter(98, "Dense", true);
                        radioBuilder.AddComponentParameter(99, "Size", Size.Small);
                        radioBuilder.AddAttribute(100, "ChildContent", (RenderFragment)(textBuilder => textBuilder.AddContent(101, (string)Localizer["Yes"])));
                        radioBuilder.CloseComponent();

                        radioBuilder.OpenComponent<MudRadio<bool>>(103);
                        radioBuilder.AddComponentParameter(104, "Value", false);
                        radioBuilder.AddComponentParameter(105, "Dense", true);
                        radioBuilder.AddComponentParameter(106, "Size", Size.Small);
                        radioBuilder.AddAttribute(107, "ChildContent", (RenderFragment)(textBuilder => textBuilder.AddContent(108, (string)Localizer["No"])));
                        radioBuilder.CloseComponent();
                    }));
                    groupBuilder.CloseComponent();
                }));
                fieldBuilder.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Builds the description box and the column designer with its validation message.
        /// </summary>
        private void BuildDescriptionFields(RenderTreeBuilder builder, EditContext context)
        {
            builder.OpenComponent<DrasalixFormField>(114);
            builder.AddComponentParameter(115, "Class", "flex-grow-1 mb-6");
            builder.AddAttribute(116, "ChildContent", (RenderFragment)(fieldBuilder =>
            {
                fieldBuilder.OpenComponent<MudTextField<string>>(117);
                fieldBuilder.AddComponentParameter(118, "Label", (string)Localizer["Description"]);
                fieldBuilder.AddComponentParameter(119, "For", (Expression<Func<string>>)(() => JournalVersionRequest.Description));
                fieldBuilder.AddComponentParameter(120, "Lines", 4);
                fieldBuilder.AddComponentParameter(121, "MaxLines", 4);
                fieldBuilder.AddComponentParameter(122, "AutoGrow", true);
                fieldBuilder.AddComponentParameter(123, "Variant", Variant.Outlined);
                fieldBuilder.AddComponentParameter(124, "Margin", Margin.Dense);
                fieldBuilder.AddComponentParameter(125, "Immediate", true);
                fieldBuilder.AddComponentParameter(126, "Clearable", true);
                fieldBuilder.AddComponentParameter(127, "FullWidth", true);
                // Value and ValueChanged are set separately from For, which serves only to locate
                // validation messages.
                fieldBuilder.AddComponentParameter(128, "Value", JournalVersionRequest.Description);
                fieldBuilder.AddComponentParameter(129, "ValueChanged", EventCallback.Factory.Create<string>(this, value => JournalVersionRequest.Description = value));
                fieldBuilder.CloseComponent();
            }));
            builder.CloseComponent();

            builder.OpenComponent<DrasalixFormField>(131);
            builder.AddComponentParameter(132, "Class", "flex-grow-1 mb-6");
            builder.AddAttribute(133, "ChildContent", (RenderFragment)(fieldBuilder =>
            {
                fieldBuilder.OpenComponent<MudField>(134);
                fieldBuilder.AddComponentParameter(135, "Label", (string)Localizer["Columns"]);
                fieldBuilder.AddComponentParameter(136, "Variant", Variant.Outlined);
                fieldBuilder.AddComponentParameter(137, "Margin", Margin.Dense);
                fieldBuilder.AddComponentParameter(138, "InnerPadding", true);
                fieldBuilder.AddAttribute(139, "ChildContent", (RenderFragment)(columnsBuilder =>
                {
                    columnsBuilder.OpenComponent<VersionDesignerColumnList>(140);
                    // Passes the list loaded in OnInitializedAsync.
                    columnsBuilder.AddComponentParameter(141, "DataTypes", _dataTypes);
                    // Column edits happen inside the list, so this callback notifies the
                    // EditContext that Columns changed, letting its validation rerun.
                    columnsBuilder.AddComponentParameter(142, "JournalVersionColumnsChanged", EventCallback.Factory.Create(this, () => JournalVersionColumnsChangedHandler(context)));
                    columnsBuilder.AddComponentParameter(143, "Localizer", Localizer);
                    columnsBuilder.AddComponentParameter(144, "JournalVersionColumnsRequest", JournalVersionRequest.Columns);
                    // Replaces the request's list when the child hands back a different instance.
                    columnsBuilder.AddComponentParameter(145, "JournalVersionColumnsRequestChanged", EventCallback.Factory.Create<List<ColumnApiRequest>>(this, value => JournalVersionRequest.Columns = value));
                    columnsBuilder.CloseComponent();

                    // Shows the validation messages recorded for the Columns property beneath the
                    // designer.
                    columnsBuilder.OpenComponent<ValidationMessage<List<ColumnApiRequest>>>(147);
                    columnsBuilder.AddComponentParameter(148, "For", (Expression<Func<List<ColumnApiRequest>>>)(() => JournalVersionRequest.Columns));
                    columnsBuilder.CloseComponent();
                }));
                fieldBuilder.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Builds the preview, add and add-and-release buttons in one row.
        /// </summary>
        private void BuildActionButtons(RenderTreeBuilder builder)
        {
            builder.OpenComponent<DrasalixFormField>(154);
            builder.AddComponentParameter(155, "Class", "flex-1");
            builder.AddAttribute(156, "ChildContent", (RenderFragment)(fieldBuilder =>
            {
                fieldBuilder.OpenComponent<MudButton>(157);
                fieldBuilder.AddComponentParameter(158, "Variant", Variant.Filled);
                // Button type keeps preview from submitting the form; it opens the dialog even
                // while the model is invalid.
                fieldBuilder.AddComponentParameter(159, "ButtonType", ButtonType.Button);
                fieldBuilder.AddComponentParameter(160, "Color", Color.Default);
                fieldBuilder.AddComponentParameter(161, "FullWidth", true);
                fieldBuilder.AddComponentParameter(162, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, ShowPreviewForm));
                fieldBuilder.AddAttribute(163, "ChildContent", (RenderFragment)(buttonBuilder =>
                {
                    buttonBuilder.OpenComponent<MudIcon>(164);
                    buttonBuilder.AddComponentParameter(165, "Icon", DrasalixIcons.Preview);
                    buttonBuilder.CloseComponent();
                    buttonBuilder.OpenComponent<MudText>(167);
                    buttonBuilder.AddAttribute(168, "ChildContent", (RenderFragment)(textBuilder => textBuilder.AddContent(169, (string)Localizer["Preview add entry to this version"])));
                    buttonBuilder.CloseComponent();
                }));
                fieldBuilder.CloseComponent();
            }));
            builder.CloseComponent();

            builder.OpenComponent<DrasalixFormField>(171);
            builder.AddComponentParameter(172, "Class", "flex-1");
            builder.AddAttribute(173, "ChildContent", (RenderFragment)(fieldBuilder =>
            {
                fieldBuilder.OpenComponent<MudButton>(174);
                fieldBuilder.AddComponentParameter(175, "Variant", Variant.Filled);
                // The only submit-type button: it submits the enclosing form, whose OnValidSubmit
                // was given the parent's callback in BuildRenderTree.
                fieldBuilder.AddComponentParameter(176, "ButtonType", ButtonType.Submit);
                fieldBuilder.AddComponentParameter(177, "Color", Color.Success);
                fieldBuilder.AddComponentParameter(178, "FullWidth", true);
                fieldBuilder.AddAttribute(179, "ChildContent", (RenderFragment)(buttonBuilder =>
                {
                    buttonBuilder.OpenComponent<MudIcon>(180);
                    buttonBuilder.AddComponentParameter(181, "Icon", DrasalixIcons.Add);
                    buttonBuilder.CloseComponent();
                    buttonBuilder.OpenComponent<MudText>(183);
                    buttonBuilder.AddAttribute(184, "ChildContent", (RenderFragment)(textBuilder => textBuilder.AddContent(185, (string)Localizer["Add"])));
                    buttonBuilder.CloseComponent();
                }));
                fieldBuilder.CloseComponent();
            }));
            builder.CloseComponent();

            builder.OpenComponent<DrasalixFormField>(187);
            builder.AddComponentParameter(188, "Class", "flex-1");
            builder.AddAttribute(189, "ChildContent", (RenderFragment)(fieldBuilder =>
            {
                fieldBuilder.OpenComponent<MudButton>(190);
                fieldBuilder.AddComponentParameter(191, "Variant", Variant.Filled);
                // Not a submit button: OnAddAndReleaseHandler runs its own validation so the
                // confirmation dialog can sit between validation and the parent callback.
                fieldBuilder.AddComponentParameter(192, "ButtonType", ButtonType.Button);
                fieldBuilder.AddComponentParameter(193, "Color", Color.Tertiary);
                fieldBuilder.AddComponentParameter(194, "FullWidth", true);
                fieldBuilder.AddComponentParameter(195, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, OnAddAndReleaseHandler));
                fieldBuilder.AddAttribute(196, "ChildContent", (RenderFragment)(buttonBuilder =>
                {
                    buttonBuilder.OpenComponent<MudIcon>(197);
                    buttonBuilder.AddComponentParameter(198, "Icon", DrasalixIcons.Release);
                    buttonBuilder.CloseComponent();
                    buttonBuilder.OpenComponent<MudText>(200);
                    buttonBuilder.AddAttribute(201, "ChildContent", (RenderFragment)(textBuilder => textBuilder.AddContent(202, (string)Localizer["Add and release"])));
                    buttonBuilder.CloseComponent();
                }));
                fieldBuilder.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// The validator is built from the loaded data types, so it is resolved only after GetAll
        /// returns; until then both fields are still null.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            await base.OnInitializedAsync();
            _dataTypes = await _dataTypesManager.GetAll(CancellationToken);
            _addJournalVersionBasicValidator = _addJournalVersionBasicValidatorResolver.Invoke(_dataTypes);
        }
        /// <summary>
        /// Stores the picked date, null when cleared, then notifies the EditContext so ValidFrom is
        /// revalidated and its ErrorText and Error state refresh.
        /// </summary>
        private void ValidFromChangedHandler(EditContext editContext, DateTimeOffset? createdAfter)
        {
            JournalVersionRequest.ValidFrom = createdAfter;
            // Field identifier built by name so it matches the one used when rendering the date
            // input's error state.
            editContext.NotifyFieldChanged(editContext.Field(nameof(AddJournalVersionApiRequest.ValidFrom)));
        }

        private void JournalVersionColumnsChangedHandler(EditContext editContext)
        {
            // The list has already been mutated by the child; only the notification is needed
            // here.
            editContext.NotifyFieldChanged(editContext.Field(nameof(AddJournalVersionApiRequest.Columns)));
        }

        private void OnFieldChangedHandler(FieldChangedEventArgs obj)
        {
            // Sends the same mutated instance to the parent; InvokeAsync schedules the call on the
            // renderer's dispatcher and its returned task is not awaited here.
            InvokeAsync(() => JournalVersionRequestChanged.InvokeAsync(JournalVersionRequest));
        }

        public async Task ShowPreviewForm()
        {
            // Opens the preview with the current, possibly unvalidated request together with the
            // journal, the mapper and the loaded data types.
            await VersionDesignerPreviewDialog.Create(_dialogService, Localizer, _versionsMapper, JournalVersionRequest, Journal, _dataTypes);
        }

        /// <summary>
        /// Called by the parent after a failed API call; needs the form to have rendered so the
        /// captured reference is set.
        /// </summary>
        public void ApiExceptionFallback(ApiErrorResponse apiErrorResponse)
        {
            // Maps the server's errors onto the form's fields before the snackbar shows them.
            _drasalixFormRef!.PopulateFormErrors(apiErrorResponse);
            _snackBarProvider.ShowError(apiErrorResponse);
        }

        private async Task OnAddAndReleaseHandler(MouseEventArgs obj)
        {
            // Validate returns false when the model has errors; the method then returns with no
            // message of its own, leaving the form's validation state to show them.
            if (!_drasalixFormRef!.Validate())
            {
                return;
            }

            // A declined confirmation also stops here, leaving ValidFrom empty and OnAddAndRelease
            // unraised.
            if (await ConfirmValidFromDate())
            {
                await OnAddAndRelease.InvokeAsync();
            }
        }

        /// <summary>
        /// Returns true at once when ValidFrom is set; otherwise asks the user to accept today's
        /// date and returns their answer.
        /// </summary>
        private async Task<bool> ConfirmValidFromDate()
        {
            if (JournalVersionRequest.ValidFrom.HasValue)
            {
                return true;
            }

            // Date drops the time: at 14:30 local time this holds today at 00:00, and the dialog
            // shows it with the current culture's short date format.
            DateTime currentDateTime = DateTimeOffset.Now.Date;
            // The localized message receives today's short date in its {0} placeholder.
            bool answer = await ConfirmDialog.Create(_dialogService, Localizer["'Valid From' new value confirmation"],
                Localizer["Valid From does not have a value. It will be set to today '{0}' automatically. Do you want to continue?", currentDateTime.Date.ToShortDateString()],
                Color.Success, Localizer["Yes, release for today"]);

            if (answer)
            {
                // The DateTime converts implicitly to DateTimeOffset with the local offset; this
                // writes the model directly, bypassing ValidFromChangedHandler, so no
                // field-changed notification is raised for it.
                JournalVersionRequest.ValidFrom = currentDateTime;
                // Keeps the visible date input in step with the value just written to the model.
                _dateOnlyInputRef!.SetInnerValue(currentDateTime);
            }

            // The answer is returned either way; false makes OnAddAndReleaseHandler skip the
            // release.
            return answer;
        }
    }
}
