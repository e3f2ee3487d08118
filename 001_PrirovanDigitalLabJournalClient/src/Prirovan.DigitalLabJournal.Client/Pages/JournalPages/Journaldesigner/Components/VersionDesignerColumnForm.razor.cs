/*
 * Renders a form for defining one column of a journal version: its data type, name, alignment,
 * formats, required flag, example and default values, and expected value range. The render tree is
 * built by hand. The parent supplies a mutable ColumnApiRequest and the list of DataTypes.
 * OnInitialized resolves the selected data type, derives the `_enable*` flags and creates the
 * validator. Every render reads those flags to decide which fields appear. Changing the data type,
 * through the input or the picker dialog, recomputes the flags, clears the type-dependent values
 * and reports the same request instance back through ColumnApiRequestChanged. On a valid submit, a
 * decimal column's MaxDecimalPlaces is turned into its DisplayFormat before OnValidSubmit runs.
 */
using System.Linq.Expressions;
using FluentValidation;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using Microsoft.JSInterop;
using MudBlazor;
using Prirovan.DigitalLabJournal.Application.DataTypes;
using Prirovan.DigitalLabJournal.Application.Database.Abstractions.Enums;
using Prirovan.DigitalLabJournal.Application.JournalVersions.ColumnApi;
using Prirovan.DigitalLabJournal.Application.JournalVersions.ExpectedValueRangeApi;
using Prirovan.DigitalLabJournal.Client.Components;
using Prirovan.DigitalLabJournal.Client.Components.Forms;
using Prirovan.DigitalLabJournal.Client.Contracts.Managers;
using Prirovan.DigitalLabJournal.Client.Contracts.Services;
using Prirovan.DigitalLabJournal.Client.Helpers;
using Prirovan.DigitalLabJournal.Client.Layouts;
using Prirovan.DigitalLabJournal.Client.Models;
using Prirovan.DigitalLabJournal.Client.Pages.JournalPages.Journaldesigner.Components.ExpectedValueRange;
using Prirovan.DigitalLabJournal.Client.Services;
using Prirovan.DigitalLabJournal.CrossCutting.Enums;

namespace Prirovan.DigitalLabJournal.Client.Pages.JournalPages.Journaldesigner.Components;

/// <summary>
/// Edits ColumnApiRequest in place rather than copying it, so the parent sees every change on the
/// instance it passed in. ColumnApiRequestChanged is a notification, not a hand-off of a new
/// object.
/// </summary>
public class VersionDesignerColumnForm : ComponentBase
{
    /// <summary>
    /// True only while the selected data type's primitive type is Decimal. It decides whether the
    /// max decimal places field is shown. At submit it also decides whether DisplayFormat is
    /// derived from MaxDecimalPlaces.
    /// </summary>
    private bool _enableMaxDecimalPlaces = false;
    /// <summary>
    /// True only for the Boolean primitive type. It switches example and default values from free
    /// text to three-way radio groups that store null, "true" or "false" as strings.
    /// </summary>
    private bool _enableBooleanTypeFields = false;
    /// <summary>
    /// True for the Integer, DateTimeOffset and DateOnlyOffset primitive types. It gates the
    /// editable display format field outside delete mode.
    /// </summary>
    private bool _enableDisplayFormat = false;
    /// <summary>
    /// False for the DateTimeOffset and DateOnlyOffset types and true for every other selected
    /// type. It gates both the free-text default value and the "Use only default value" radio
    /// group.
    /// </summary>
    private bool _enableDefaultValue = false;
    /// <summary>
    /// Starts as an empty instance so ConfigureDisplayFields can read PrimitiveDataType before any
    /// match is found. It is replaced by SetSelectedDataType, the picker dialog or the
    /// DataTypeInput callback.
    /// </summary>
    private DataTypeResponse _dataTypeResponse = new DataTypeResponse();
    /// <summary>
    /// Text shown in the read-only expected value range field. It is built by
    /// ConfigureExpectedValueRangeDescription during OnInitialized and again after the range dialog
    /// returns a result.
    /// </summary>
    private string _expectedValueRangeDescription = null!;

    #region injected services

    /// <summary>
    /// Factory that builds the validator from a set of data types. It is invoked only once, in
    /// OnInitialized, with the DataTypes parameter as it was then.
    /// </summary>
    [Inject] private Func<IEnumerable<DataTypeResponse>, ColumnApiRequestBasicValidator> _columnApiRequestBasicValidatorResolver { get; set; } = null!;
    [Inject] private IDialogService _dialogService { get; set; } = null!;
    [Inject] private NavigationHistory _navigationHistory { get; set; } = null!;
    [Inject] private NavigationManager _navigationManager { get; set; } = null!;
    [Inject] private ISnackbar _snackbar { get; set; } = null!;
    [Inject] private IBreadcrumbService _breadcrumbService { get; set; } = null!;
    [Inject] private ClientNavigationUrls _clientUrls { get; set; } = null!;
    [Inject] private IAppStateManager _appStateManager { get; set; } = null!;

    #endregion injected services

    /// <summary>
    /// Created in OnInitialized, before the first render, because BuildRenderTree hands it to the
    /// form as its CustomValidator.
    /// </summary>
    private ColumnApiRequestBasicValidator _columnApiRequestBasicValidator = null!;
    /// <summary>
    /// Assigned by the component reference capture during rendering, so it is only usable after the
    /// first render. OpenDialog uses it to tell the form that DataTypeId changed.
    /// </summary>
    private DrasalixForm<ColumnApiRequest> _drasalixFormRef = null!;

    #region parameters

    /// <summary>
    /// The record to add, edit, or delete
    /// </summary>
    [Parameter] public ColumnApiRequest ColumnApiRequest { get; set; } = null!;

    /// <summary>
    /// Event callback for when the ColumnApiRequest is changed
    /// </summary>
    [Parameter] public EventCallback<ColumnApiRequest> ColumnApiRequestChanged { get; set; }

    /// <summary>
    /// List of DataTypes to be displayed
    /// </summary>
    [Parameter] public IEnumerable<DataTypeResponse> DataTypes { get; set; } = null!;

    /// <summary>
    /// Flag to determine if the form is in delete mode
    /// </summary>
    [Parameter] public bool DeleteMode { get; set; }

    /// <summary>
    /// Flag to determine if the form is in edit mode
    /// </summary>
    [Parameter] public bool EditMode { get; set; }

    /// <summary>
    /// Event callback for form submission validation
    /// </summary>
    [Parameter] public EventCallback OnValidSubmit { get; set; }

    /// <summary>
    /// Event callback for cancel button click event
    /// </summary>
    [Parameter] public EventCallback OnCancelClick { get; set; }

    /// <summary>
    /// Local language service
    /// </summary>
    [Parameter] public IStringLocalizer Localizer { get; set; } = null!;
    #endregion parameters

    #region Text Align

    /// <summary>
    /// Adapts the nullable TextAlign enum on the request to the string values the select works
    /// with. The getter returns the enum member's name, or null when none is set. The setter maps
    /// null or whitespace to null and otherwise parses the name with Enum.Parse, which is
    /// case-sensitive and throws on an unknown name.
    /// </summary>
    private string? TextAlign
    {
        get => ColumnApiRequest.TextAlign?.ToString();
        set
        {
            TextAlign? enumValue = null;

            if (!string.IsNullOrWhiteSpace(value))
            {
                enumValue = (TextAlign)Enum.Parse(typeof(TextAlign), value);
            }
            ColumnApiRequest.TextAlign = enumValue;
        }
    }

    #endregion Text Align

    #region layout

    /// <summary>
    /// Top-level layout: a div holding the generic form bound to ColumnApiRequest. Sequence numbers
    /// are fixed literals so the renderer's diff can match frames between renders.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.OpenComponent<DrasalixForm<ColumnApiRequest>>(1);
        builder.AddComponentParameter(2, "FormModel", ColumnApiRequest);
        builder.AddComponentParameter(3, "OnValidSubmit", EventCallback.Factory.Create(this, OnValidSubmitHandler));
        builder.AddComponentParameter(4, "OnFieldChanged", EventCallback.Factory.Create<FieldChangedEventArgs>(this, OnFieldChangedHandler));
        builder.AddComponentParameter(5, "FormName", "AddJournalVersionColumnForm");
        builder.AddComponentParameter(6, "Localizer", Localizer);
        // Passed as FluentValidation's non-generic IValidator, which is the type the form receives
        // as CustomValidator.
        builder.AddComponentParameter(7, "CustomValidator", (IValidator)_columnApiRequestBasicValidator);
        builder.AddComponentParameter(8, "ShowValidationSummary", false);
        // The EditContext given to the child content is ignored; the fields bind to
        // ColumnApiRequest directly, and the content is rebuilt by RenderFormContent on each
        // render.
        builder.AddComponentParameter(9, "ChildContent", (RenderFragment<EditContext>)(context => RenderFormContent));
        // Stores the rendered form instance so later handlers can call NotifyFieldChanged on it.
        builder.AddComponentReferenceCapture(10, formReference => _drasalixFormRef = (DrasalixForm<ColumnApiRequest>)formReference);
        builder.CloseComponent();
        builder.CloseElement();
    }

    /// <summary>
    /// Lays out every field in a fixed order. Each conditional branch uses its own sequence number
    /// (4 through 26), so a field that appears or disappears when a flag changes does not disturb
    /// the identity of its neighbours. DeleteMode replaces the alignment and required editors with
    /// read-only text and makes the remaining editors read-only.
    /// </summary>
    private void RenderFormContent(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudPaper>(0);
        builder.AddComponentParameter(1, "Elevation", 0);
        builder.AddComponentParameter(2, "Class", "d-flex flex-wrap align-start gap-2");
        builder.AddComponentParameter(3, "ChildContent", (RenderFragment)RenderDataTypeRow);
        builder.CloseComponent();

        RenderFormField(builder, 4, "flex-1", RenderNameField);

        if (DeleteMode)
        {
            // In delete mode the alignment is shown as the enum name in a plain read-only text
            // field instead of the select.
            RenderFormField(builder, 5, "flex-1", fieldBuilder =>
                RenderReadOnlyTextField(fieldBuilder, Localizer["Text align"].Value, TextAlign, value => TextAlign = value));

            // In delete mode the display format text is shown for every non-decimal type. This
            // test uses `_enableMaxDecimalPlaces`, not `_enableDisplayFormat`, so it also covers
            // types whose editable display format field is hidden.
            if (!_enableMaxDecimalPlaces)
            {
                RenderFormField(builder, 6, "flex-1", fieldBuilder =>
                    RenderReadOnlyTextField(fieldBuilder, Localizer["Display format"].Value, ColumnApiRequest.DisplayFormat, value => ColumnApiRequest.DisplayFormat = value));
            }

            // Shows the required flag as localized Yes or No text, with no binding.
            RenderFormField(builder, 7, "flex-1", RenderReadOnlyIsInputRequiredField);
        }
        else
        {
            // Add and edit modes: the alignment becomes an enum select whose changes go through
            // the TextAlign property's parser.
            RenderFormField(builder, 8, "flex-1", RenderTextAlignSelect);

            if (_enableDisplayFormat)
            {
                RenderFormField(builder, 9, "flex-1", RenderDisplayFormatField);
            }

            // A null `disabled` leaves MudField's Disabled parameter unset; read-only behaviour
            // comes from the radio group itself through DeleteMode.
            RenderFormField(builder, 10, "flex-1", fieldBuilder =>
                RenderMudField(fieldBuilder, Localizer["IsInputRequired"].Value, null, radioBuilder =>
                    RenderYesNoRadioGroup(radioBuilder, () => ColumnApiRequest.IsInputRequired, ColumnApiRequest.IsInputRequired, value => ColumnApiRequest.IsInputRequired = value)));
        }

        // The custom error message and description fields appear in every mode; they turn
        // read-only in delete mode.
        RenderFormField(builder, 11, "flex-1", RenderCustomInputRequiredErrorMessageField);
        RenderFormField(builder, 12, "flex-1", RenderDescriptionField);

        // Only decimal columns get a max decimal places field; OnValidSubmitHandler turns its
        // value into "N" plus the number at submit.
        if (_enableMaxDecimalPlaces)
        {
            RenderFormField(builder, 13, "flex-1", RenderMaxDecimalPlacesField);
        }

        // Boolean columns store example and default values as strings through three-option radios
        // (none, "true", "false"). The default value group is shown here without checking
        // `_enableDefaultValue`, which ConfigureDefaultValue sets to true for Boolean anyway.
        if (_enableBooleanTypeFields)
        {
            RenderFormField(builder, 14, "flex-1", fieldBuilder =>
                RenderMudField(fieldBuilder, Localizer["Example value"].Value, DeleteMode, radioBuilder =>
                    RenderOptionalBooleanRadioGroup(radioBuilder, () => ColumnApiRequest.ExampleValue, ColumnApiRequest.ExampleValue, value => ColumnApiRequest.ExampleValue = value)));

            RenderFormField(builder, 15, "flex-1", fieldBuilder =>
                RenderMudField(fieldBuilder, Localizer["Default value"].Value, DeleteMode, radioBuilder =>
                    RenderOptionalBooleanRadioGroup(radioBuilder, () => ColumnApiRequest.DefaultValue, ColumnApiRequest.DefaultValue, value => ColumnApiRequest.DefaultValue = value)));
        }
        else
        {
            // Non-boolean columns always get a free-text example value; the free-text default
            // value appears only when defaults are enabled for the type.
            RenderFormField(builder, 16, "flex-1", fieldBuilder =>
                RenderFreeTextValueField(fieldBuilder, Localizer["Example value"].Value, () => ColumnApiRequest.ExampleValue, ColumnApiRequest.ExampleValue, value => ColumnApiRequest.ExampleValue = value));

            if (_enableDefaultValue)
            {
                RenderFormField(builder, 17, "flex-1", fieldBuilder =>
                    RenderFreeTextValueField(fieldBuilder, Localizer["Default value"].Value, () => ColumnApiRequest.DefaultValue, ColumnApiRequest.DefaultValue, value => ColumnApiRequest.DefaultValue = value));
            }
        }

        // Offered only when the type allows a default value, which excludes the two date types.
        if (_enableDefaultValue)
        {
            RenderFormField(builder, 18, "flex-1", fieldBuilder =>
                RenderMudField(fieldBuilder, Localizer["Use only default value"].Value, null, radioBuilder =>
                    RenderYesNoRadioGroup(radioBuilder, () => ColumnApiRequest.UseOnlyDefaultValue, ColumnApiRequest.UseOnlyDefaultValue, value => ColumnApiRequest.UseOnlyDefaultValue = value)));
        }

        // Row with the read-only range description and the button that opens the range dialog.
        builder.OpenComponent<MudPaper>(19);
        builder.AddComponentParameter(20, "Elevation", 0);
        builder.AddComponentParameter(21, "Class", "d-flex flex-wrap align-start gap-2");
        builder.AddComponentParameter(22, "ChildContent", (RenderFragment)RenderExpectedValueRangeRow);
        builder.CloseComponent();

        // Row with Cancel and the mode-dependent submit button.
        builder.OpenComponent<MudPaper>(23);
        builder.AddComponentParameter(24, "Elevation", 0);
        builder.AddComponentParameter(25, "Class", "d-flex gap-2");
        builder.AddComponentParameter(26, "ChildContent", (RenderFragment)RenderButtonRow);
        builder.CloseComponent();
    }

    /// <summary>
    /// Wraps content in a DrasalixFormField inside a region. Sequence numbers inside the content
    /// can therefore restart at 0 without clashing with the caller's numbers. A null cssClass omits
    /// the Class parameter entirely instead of passing null.
    /// </summary>
    private static void RenderFormField(RenderTreeBuilder builder, int sequence, string? cssClass, RenderFragment content)
    {
        builder.OpenRegion(sequence);
        builder.OpenComponent<DrasalixFormField>(0);
        if (cssClass is not null)
        {
            builder.AddComponentParameter(1, "Class", cssClass);
        }
        builder.AddComponentParameter(2, "ChildContent", content);
        builder.CloseComponent();
        builder.CloseRegion();
    }

    /// <summary>
    /// Adds a two-way binding that uses two sequence numbers, `sequence` and `sequence + 1`.
    /// Callers skip one number afterwards; for example, DataTypeInput binds at 5 and 6 and puts
    /// ValueExpression at 7. The ValueChanged callback is created with this component as receiver,
    /// so after the setter runs, ComponentBase re-renders this component.
    /// </summary>
    private void AddValueBinding<TValue>(RenderTreeBuilder builder, int sequence, TValue value, Action<TValue> setValue)
    {
        builder.AddComponentParameter(sequence, "Value", value);
        builder.AddComponentParameter(sequence + 1, "ValueChanged", EventCallback.Factory.Create(this, setValue));
    }

    /// <summary>
    /// Data type input beside a button that opens the data type picker dialog.
    /// </summary>
    private void RenderDataTypeRow(RenderTreeBuilder builder)
    {
        RenderFormField(builder, 0, "flex-1", RenderDataTypeInput);
        RenderFormField(builder, 1, null, buttonBuilder => RenderDialogButton(buttonBuilder, OpenDialog, DrasalixIcons.Add));
    }

    /// <summary>
    /// Binds DataTypeId with a ValueExpression so validation messages attach to that property.
    /// OnDataTypeChanged routes the chosen DataTypeResponse to OnDataTypeChangedHandler, which
    /// resets the type-dependent values.
    /// </summary>
    private void RenderDataTypeInput(RenderTreeBuilder builder)
    {
        builder.OpenComponent<DataTypeInput>(0);
        builder.AddComponentParameter(1, "Label", Localizer["Data type"].Value);
        builder.AddComponentParameter(2, "Required", true);
        builder.AddComponentParameter(3, "ReadOnly", DeleteMode);
        builder.AddComponentParameter(4, "OnDataTypeChanged", EventCallback.Factory.Create<DataTypeResponse>(this, OnDataTypeChangedHandler));
        AddValueBinding(builder, 5, ColumnApiRequest.DataTypeId, value => ColumnApiRequest.DataTypeId = value);
        builder.AddComponentParameter(7, "ValueExpression", (Expression<Func<Guid>>)(() => ColumnApiRequest.DataTypeId));
        builder.CloseComponent();
    }

    /// <summary>
    /// Shared by the data type and expected value range buttons. The button is disabled in delete
    /// mode, so neither dialog can be opened then.
    /// </summary>
    private void RenderDialogButton(RenderTreeBuilder builder, Func<Task> onClick, string icon)
    {
        builder.OpenComponent<MudIconButton>(0);
        builder.AddComponentParameter(1, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, onClick));
        builder.AddComponentParameter(2, "Class", "dataType-dialog-button");
        builder.AddComponentParameter(3, "Variant", Variant.Outlined);
        builder.AddComponentParameter(4, "Color", Color.Primary);
        builder.AddComponentParameter(5, "Disabled", DeleteMode);
        builder.AddComponentParameter(6, "Icon", icon);
        builder.CloseComponent();
    }

    /// <summary>
    /// Name is required. Immediate pushes every keystroke into ColumnApiRequest.Name, which raises
    /// the form's field-changed handling.
    /// </summary>
    private void RenderNameField(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudTextField<string>>(0);
        builder.AddComponentParameter(1, "Label", Localizer["Name"].Value);
        builder.AddComponentParameter(2, "For", (Expression<Func<string>>)(() => ColumnApiRequest.Name));
        builder.AddComponentParameter(3, "Required", true);
        builder.AddComponentParameter(4, "Variant", Variant.Outlined);
        builder.AddComponentParameter(5, "Margin", Margin.Dense);
        builder.AddComponentParameter(6, "Immediate", true);
        builder.AddComponentParameter(7, "Class", "mud-input-required");
        builder.AddComponentParameter(8, "Clearable", !DeleteMode);
        builder.AddComponentParameter(9, "ReadOnly", DeleteMode);
        AddValueBinding(builder, 10, ColumnApiRequest.Name, value => ColumnApiRequest.Name = value);
        builder.CloseComponent();
    }

    /// <summary>
    /// Read-only display for delete mode. It still binds a setter, so the Value/ValueChanged pair
    /// stays consistent even though the field cannot be edited.
    /// </summary>
    private void RenderReadOnlyTextField(RenderTreeBuilder builder, string label, string? value, Action<string?> setValue)
    {
        builder.OpenComponent<MudTextField<string>>(0);
        builder.AddComponentParameter(1, "Label", label);
        builder.AddComponentParameter(2, "Variant", Variant.Outlined);
        builder.AddComponentParameter(3, "Margin", Margin.Dense);
        builder.AddComponentParameter(4, "ReadOnly", true);
        AddValueBinding(builder, 5, value, setValue);
        builder.CloseComponent();
    }

    /// <summary>
    /// Has no binding; it only displays a localized Yes or No derived from IsInputRequired at
    /// render time.
    /// </summary>
    private void RenderReadOnlyIsInputRequiredField(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudTextField<string>>(0);
        builder.AddComponentParameter(1, "Text", ColumnApiRequest.IsInputRequired ? Localizer["Yes"].Value : Localizer["No"].Value);
        builder.AddComponentParameter(2, "Label", Localizer["Is input required?"].Value);
        builder.AddComponentParameter(3, "Variant", Variant.Outlined);
        builder.AddComponentParameter(4, "Margin", Margin.Dense);
        builder.AddComponentParameter(5, "ReadOnly", true);
        builder.CloseComponent();
    }

    /// <summary>
    /// Works on strings, not enum values; EnumValueChanged sends the chosen name through the
    /// TextAlign setter, which parses it back to the enum or clears it.
    /// </summary>
    private void RenderTextAlignSelect(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudSelectEnum<TextAlign>>(0);
        builder.AddComponentParameter(1, "Label", Localizer["TextAlign"].Value);
        builder.AddComponentParameter(2, "Readonly", DeleteMode);
        builder.AddComponentParameter(3, "Clearable", !DeleteMode);
        builder.AddComponentParameter(4, "EnumValue", TextAlign);
        builder.AddComponentParameter(5, "EnumValueChanged", EventCallback.Factory.Create<string>(this, value => TextAlign = value));
        builder.CloseComponent();
    }

    /// <summary>
    /// Rendered only outside delete mode, which is why it has no ReadOnly or DeleteMode-dependent
    /// settings. For decimal columns this field is hidden, and DisplayFormat is produced at submit
    /// instead.
    /// </summary>
    private void RenderDisplayFormatField(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudTextField<string>>(0);
        builder.AddComponentParameter(1, "Label", Localizer["Display format"].Value);
        builder.AddComponentParameter(2, "Immediate", true);
        builder.AddComponentParameter(3, "Variant", Variant.Outlined);
        builder.AddComponentParameter(4, "Margin", Margin.Dense);
        builder.AddComponentParameter(5, "Clearable", true);
        builder.AddComponentParameter(6, "ShrinkLabel", true);
        AddValueBinding(builder, 7, ColumnApiRequest.DisplayFormat, value => ColumnApiRequest.DisplayFormat = value);
        builder.CloseComponent();
    }

    /// <summary>
    /// Outlined wrapper for the radio groups. `disabled` is three-state: null leaves the Disabled
    /// parameter unset, while true or false passes it explicitly.
    /// </summary>
    private void RenderMudField(RenderTreeBuilder builder, string label, bool? disabled, RenderFragment content)
    {
        builder.OpenComponent<MudField>(0);
        builder.AddComponentParameter(1, "Label", label);
        builder.AddComponentParameter(2, "Variant", Variant.Outlined);
        builder.AddComponentParameter(3, "Margin", Margin.Dense);
        builder.AddComponentParameter(4, "InnerPadding", false);
        if (disabled.HasValue)
        {
            builder.AddComponentParameter(5, "Disabled", disabled.Value);
        }
        builder.AddComponentParameter(6, "ChildContent", content);
        builder.CloseComponent();
    }

    /// <summary>
    /// Yes/no radio group for non-nullable bool properties. The binding occupies 4 and 5, so
    /// ChildContent follows at 6. The For expression links validation messages to the bound
    /// property.
    /// </summary>
    private void RenderYesNoRadioGroup(RenderTreeBuilder builder, Expression<Func<bool>> forExpression, bool value, Action<bool> setValue)
    {
        builder.OpenComponent<MudRadioGroup<bool>>(0);
        builder.AddComponentParameter(1, "For", forExpression);
        builder.AddComponentParameter(2, "Class", "mud-input-required");
        builder.AddComponentParameter(3, "ReadOnly", DeleteMode);
        AddValueBinding(builder, 4, value, setValue);
        builder.AddComponentParameter(6, "ChildContent", (RenderFragment)(radioBuilder =>
        {
            RenderBooleanRadio(radioBuilder, 0, true, Localizer["Yes"].Value);
            RenderBooleanRadio(radioBuilder, 1, false, Localizer["No"].Value);
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// Each radio sits in its own region so the two options can reuse inner sequence numbers 0 to
    /// 3.
    /// </summary>
    private static void RenderBooleanRadio(RenderTreeBuilder builder, int sequence, bool value, string text)
    {
        builder.OpenRegion(sequence);
        builder.OpenComponent<MudRadio<bool>>(0);
        builder.AddComponentParameter(1, "Value", value);
        builder.AddComponentParameter(2, "Dense", true);
        builder.AddComponentParameter(3, "ChildContent", (RenderFragment)(textBuilder => textBuilder.AddContent(0, text)));
        builder.CloseComponent();
        builder.CloseRegion();
    }

    /// <summary>
    /// String radio group for boolean example and default values, where null means no value. The
    /// binding uses 2 and 3, so ChildContent is at 4.
    /// </summary>
    private void RenderOptionalBooleanRadioGroup(RenderTreeBuilder builder, Expression<Func<string>> forExpression, string? value, Action<string?> setValue)
    {
        builder.OpenComponent<MudRadioGroup<string>>(0);
        builder.AddComponentParameter(1, "For", forExpression);
        AddValueBinding(builder, 2, value, setValue);
        builder.AddComponentParameter(4, "ChildContent", (RenderFragment)(radioBuilder =>
        {
            // The first option carries a null Value, so picking it writes null back into the bound
            // property.
            RenderOptionalBooleanRadio(radioBuilder, 0, null, Localizer["---"].Value);
            RenderOptionalBooleanRadio(radioBuilder, 1, "true", Localizer["Yes"].Value);
            RenderOptionalBooleanRadio(radioBuilder, 2, "false", Localizer["No"].Value);
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// Unlike the yes/no group, delete mode disables each option individually instead of setting
    /// ReadOnly on the group.
    /// </summary>
    private void RenderOptionalBooleanRadio(RenderTreeBuilder builder, int sequence, string? value, string text)
    {
        builder.OpenRegion(sequence);
        builder.OpenComponent<MudRadio<string>>(0);
        builder.AddComponentParameter(1, "Value", value);
        builder.AddComponentParameter(2, "Dense", true);
        builder.AddComponentParameter(3, "Size", Size.Small);
        builder.AddComponentParameter(4, "Disabled", DeleteMode);
        builder.AddComponentParameter(5, "ChildContent", (RenderFragment)(textBuilder => textBuilder.AddContent(0, text)));
        builder.CloseComponent();
        builder.CloseRegion();
    }

    /// <summary>
    /// Free-text editor for non-boolean example and default values. Both use the same layout, and
    /// only the label, For expression and target property differ.
    /// </summary>
    private void RenderFreeTextValueField(RenderTreeBuilder builder, string label, Expression<Func<string>> forExpression, string? value, Action<string?> setValue)
    {
        builder.OpenComponent<MudTextField<string>>(0);
        builder.AddComponentParameter(1, "For", forExpression);
        builder.AddComponentParameter(2, "Label", label);
        builder.AddComponentParameter(3, "HelperTextOnFocus", true);
        builder.AddComponentParameter(4, "Lines", 1);
        builder.AddComponentParameter(5, "Variant", Variant.Outlined);
        builder.AddComponentParameter(6, "Margin", Margin.Dense);
        builder.AddComponentParameter(7, "Immediate", true);
        builder.AddComponentParameter(8, "Clearable", !DeleteMode);
        builder.AddComponentParameter(9, "ReadOnly", DeleteMode);
        AddValueBinding(builder, 10, value, setValue);
        builder.CloseComponent();
    }

    /// <summary>
    /// Optional message text; AutoGrow lets it expand from one to two lines.
    /// </summary>
    private void RenderCustomInputRequiredErrorMessageField(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudTextField<string>>(0);
        builder.AddComponentParameter(1, "Label", Localizer["Custom input required error message"].Value);
        builder.AddComponentParameter(2, "For", (Expression<Func<string>>)(() => ColumnApiRequest.CustomInputRequiredErrormessage));
        builder.AddComponentParameter(3, "AutoGrow", true);
        builder.AddComponentParameter(4, "Lines", 1);
        builder.AddComponentParameter(5, "MaxLines", 2);
        builder.AddComponentParameter(6, "Variant", Variant.Outlined);
        builder.AddComponentParameter(7, "Margin", Margin.Dense);
        builder.AddComponentParameter(8, "Immediate", true);
        builder.AddComponentParameter(9, "Clearable", !DeleteMode);
        builder.AddComponentParameter(10, "ReadOnly", DeleteMode);
        AddValueBinding(builder, 11, ColumnApiRequest.CustomInputRequiredErrormessage, value => ColumnApiRequest.CustomInputRequiredErrormessage = value);
        builder.CloseComponent();
    }

    /// <summary>
    /// Optional description; AutoGrow lets it expand from one to three lines.
    /// </summary>
    private void RenderDescriptionField(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudTextField<string>>(0);
        builder.AddComponentParameter(1, "Label", Localizer["Description"].Value);
        builder.AddComponentParameter(2, "For", (Expression<Func<string>>)(() => ColumnApiRequest.Description));
        builder.AddComponentParameter(3, "Lines", 1);
        builder.AddComponentParameter(4, "MaxLines", 3);
        builder.AddComponentParameter(5, "AutoGrow", true);
        builder.AddComponentParameter(6, "Variant", Variant.Outlined);
        builder.AddComponentParameter(7, "Margin", Margin.Dense);
        builder.AddComponentParameter(8, "Immediate", true);
        builder.AddComponentParameter(9, "Clearable", !DeleteMode);
        builder.AddComponentParameter(10, "ReadOnly", DeleteMode);
        AddValueBinding(builder, 11, ColumnApiRequest.Description, value => ColumnApiRequest.Description = value);
        builder.CloseComponent();
    }

    /// <summary>
    /// Nullable integer, so clearing it stores null. A null MaxDecimalPlaces makes
    /// ConfigureDisplayFormatForDecimalType leave DisplayFormat unchanged at submit.
    /// </summary>
    private void RenderMaxDecimalPlacesField(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudNumericField<int?>>(0);
        builder.AddComponentParameter(1, "For", (Expression<Func<int?>>)(() => ColumnApiRequest.MaxDecimalPlaces));
        builder.AddComponentParameter(2, "Label", Localizer["Max Decimal Places"].Value);
        builder.AddComponentParameter(3, "Variant", Variant.Outlined);
        builder.AddComponentParameter(4, "Margin", Margin.Dense);
        builder.AddComponentParameter(5, "Immediate", true);
        builder.AddComponentParameter(6, "Clearable", !DeleteMode);
        builder.AddComponentParameter(7, "ReadOnly", DeleteMode);
        builder.AddComponentParameter(8, "Class", "mud-input-required");
        builder.AddComponentParameter(9, "Adornment", Adornment.End);
        AddValueBinding(builder, 10, ColumnApiRequest.MaxDecimalPlaces, value => ColumnApiRequest.MaxDecimalPlaces = value);
        builder.CloseComponent();
    }

    /// <summary>
    /// The button icon follows the mode and whether a range is already set, as chosen by
    /// GetExptectedValueRangeAppIcon.
    /// </summary>
    private void RenderExpectedValueRangeRow(RenderTreeBuilder builder)
    {
        RenderFormField(builder, 0, "flex-1", RenderExpectedValueRangeDescriptionField);
        RenderFormField(builder, 1, null, buttonBuilder => RenderDialogButton(buttonBuilder, OpenExpectedValueRangeDialog, GetExptectedValueRangeAppIcon()));
    }

    /// <summary>
    /// Always read-only; the text changes only when ConfigureExpectedValueRangeDescription runs,
    /// and the binding merely writes back into the description field.
    /// </summary>
    private void RenderExpectedValueRangeDescriptionField(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudTextField<string>>(0);
        builder.AddComponentParameter(1, "Label", Localizer["Expected Value Range"].Value);
        builder.AddComponentParameter(2, "Class", "mt-0");
        builder.AddComponentParameter(3, "Immediate", true);
        builder.AddComponentParameter(4, "Variant", Variant.Outlined);
        builder.AddComponentParameter(5, "Margin", Margin.Dense);
        builder.AddComponentParameter(6, "Clearable", false);
        builder.AddComponentParameter(7, "ReadOnly", true);
        AddValueBinding(builder, 8, _expectedValueRangeDescription, value => _expectedValueRangeDescription = value);
        builder.CloseComponent();
    }

    private void RenderButtonRow(RenderTreeBuilder builder)
    {
        RenderFormField(builder, 0, "flex-1", RenderCancelButton);
        RenderFormField(builder, 1, "flex-1", RenderSubmitButton);
    }

    /// <summary>
    /// ButtonType.Button keeps Cancel from submitting the form; it simply forwards the click to the
    /// parent's OnCancelClick.
    /// </summary>
    private void RenderCancelButton(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudButton>(0);
        builder.AddComponentParameter(1, "Variant", Variant.Filled);
        builder.AddComponentParameter(2, "ButtonType", ButtonType.Button);
        builder.AddComponentParameter(3, "Color", Color.Default);
        builder.AddComponentParameter(4, "FullWidth", true);
        builder.AddComponentParameter(5, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, OnCancelClick));
        builder.AddComponentParameter(6, "ChildContent", (RenderFragment)(contentBuilder =>
            RenderButtonContent(contentBuilder, DrasalixIcons.Cancel, Localizer["Cancel"].Value)));
        builder.CloseComponent();
    }

    /// <summary>
    /// ButtonType.Submit makes the form validate first, and only a valid submit reaches
    /// OnValidSubmitHandler. Colour, icon and text all follow the same precedence: delete, then
    /// edit, then add.
    /// </summary>
    private void RenderSubmitButton(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudButton>(0);
        builder.AddComponentParameter(1, "Variant", Variant.Filled);
        builder.AddComponentParameter(2, "ButtonType", ButtonType.Submit);
        builder.AddComponentParameter(3, "FullWidth", true);
        builder.AddComponentParameter(4, "Color", GetSubmitButtonColor());
        builder.AddComponentParameter(5, "ChildContent", (RenderFragment)(contentBuilder =>
            RenderButtonContent(contentBuilder, GetAppIcon(), GetSubmitButtonText())));
        builder.CloseComponent();
    }

    /// <summary>
    /// Icon followed by text; the MudText component takes sequence 2 because the icon component
    /// uses 0 and 1.
    /// </summary>
    private static void RenderButtonContent(RenderTreeBuilder builder, string icon, string text)
    {
        builder.OpenComponent<MudIcon>(0);
        builder.AddComponentParameter(1, "Icon", icon);
        builder.CloseComponent();
        builder.OpenComponent<MudText>(2);
        builder.AddComponentParameter(3, "ChildContent", (RenderFragment)(textBuilder => textBuilder.AddContent(0, text)));
        builder.CloseComponent();
    }

    #endregion layout

    #region Init

    /// <summary>
    /// Order matters. The selected data type must be resolved before ConfigureDisplayFields reads
    /// it. The validator must exist before the first render hands it to the form. This runs once,
    /// so a different ColumnApiRequest passed in later does not recompute the flags or the range
    /// description.
    /// </summary>
    protected override void OnInitialized()
    {
        base.OnInitialized();

        SetSelectedDataType();

        ConfigureExpectedValueRangeDescription();
        ConfigureDisplayFields();
        _columnApiRequestBasicValidator = _columnApiRequestBasicValidatorResolver.Invoke(DataTypes);
    }

    #endregion Init

    #region general methods

    /// <summary>
    /// Fills in DisplayFormat before the parent's submit handler runs, so the parent receives the
    /// derived format along with the other values.
    /// </summary>
    private async Task OnValidSubmitHandler()
    {
        ConfigureDisplayFormatForDecimalType();

        await OnValidSubmit.InvokeAsync();
    }

    /// <summary>
    /// Only for decimal columns with a value. For example, MaxDecimalPlaces 3 gives DisplayFormat
    /// "N3". When MaxDecimalPlaces is null, DisplayFormat keeps whatever it holds, which is null
    /// after a data type change.
    /// </summary>
    private void ConfigureDisplayFormatForDecimalType()
    {
        if (_enableMaxDecimalPlaces)
        {
            if (ColumnApiRequest.MaxDecimalPlaces.HasValue)
            {
                ColumnApiRequest.DisplayFormat = $"N{ColumnApiRequest.MaxDecimalPlaces}";
            }
        }
    }

    /// <summary>
    /// Looks up the request's DataTypeId in DataTypes. When no entry matches, the empty placeholder
    /// stays in place, and the flags are computed from its default PrimitiveDataType.
    /// </summary>
    private void SetSelectedDataType()
    {
        var dataType = DataTypes.FirstOrDefault(o => o.Id.Equals(ColumnApiRequest.DataTypeId));
        if (dataType is not null)
        {
            _dataTypeResponse = dataType;
        }
    }

    /// <summary>
    /// DeleteMode takes precedence over EditMode; the localized strings convert implicitly to
    /// string.
    /// </summary>
    private string GetSubmitButtonText()
    {
        if (DeleteMode)
        {
            return Localizer["Delete"];
        }
        else if (EditMode)
        {
            return Localizer["Edit"];
        }
        else
        {
            return Localizer["Add"];
        }
    }

    /// <summary>
    /// A blank term returns the whole list. Otherwise it matches names containing the trimmed term,
    /// ignoring case; for example, "  dec " searches for "dec" and would match a name such as
    /// "Decimal".
    /// </summary>
    private Task<IEnumerable<DataTypeResponse>> Search(string searchTerm)
    {
        if (string.IsNullOrWhiteSpace(searchTerm))
        {
            return Task.FromResult(DataTypes);
        }

        var filteredItems = DataTypes.Where(x => x.Name.Contains(searchTerm.Trim(), StringComparison.OrdinalIgnoreCase));

        return Task.FromResult(filteredItems);
    }

    #endregion general methods

    #region dialog

    /// <summary>
    /// Same delete-then-edit precedence as the button text, so icon and label always agree.
    /// </summary>
    private string GetAppIcon()
    {
        if (DeleteMode)
        {
            return DrasalixIcons.Delete;
        }
        else if (EditMode)
        {
            return DrasalixIcons.Edit;
        }
        else
        {
            return DrasalixIcons.Add;
        }
    }

    /// <summary>
    /// Error colour for delete, warning for edit and success for add, using the same precedence as
    /// the text and icon.
    /// </summary>
    private Color GetSubmitButtonColor()
    {
        if (DeleteMode)
        {
            return Color.Error;
        }
        else if (EditMode)
        {
            return Color.Warning;
        }
        else
        {
            return Color.Success;
        }
    }

    /// <summary>
    /// Opens the picker with the current data type Id preselected. A null result leaves everything
    /// unchanged. On a pick it updates DataTypeId and tells the form the field changed so its
    /// validation state refreshes. It then recomputes the flags, clears every value that depends on
    /// the old type and notifies the parent. The form reference is only set once the form has
    /// rendered, and the button that calls this exists only in the rendered form.
    /// </summary>
    private async Task OpenDialog()
    {
        var result = await DataTypeDialog.Create(_dialogService, _dataTypeResponse?.Id, "");

        if (result is not null)
        {
            _dataTypeResponse = result;
            ColumnApiRequest.DataTypeId = _dataTypeResponse.Id;

            _drasalixFormRef.NotifyFieldChanged(nameof(ColumnApiRequest.DataTypeId));
            ConfigureDisplayFields();

            ColumnApiRequest.UseOnlyDefaultValue = false;
            ColumnApiRequest.DefaultValue = null;
            ColumnApiRequest.ExampleValue = null;
            ColumnApiRequest.MaxDecimalPlaces = null;
            ColumnApiRequest.DisplayFormat = null;

            await ColumnApiRequestChanged.InvokeAsync(ColumnApiRequest);
        }
    }

    #endregion dialog


    #region tdljform

    /// <summary>
    /// Forwards every field change to the parent as the same ColumnApiRequest instance.
    /// </summary>
    private void OnFieldChangedHandler(FieldChangedEventArgs obj)
    {
        ColumnApiRequestChanged.InvokeAsync(ColumnApiRequest);
    }

    /// <summary>
    /// Runs when DataTypeInput reports a new selection; DataTypeId itself is set by the input's own
    /// value binding. A null selection falls back to an empty DataTypeResponse, so the flags are
    /// recomputed from its default PrimitiveDataType. The same five type-dependent values are then
    /// cleared as in OpenDialog, so a value entered for the old type is not carried over.
    /// </summary>
    private void OnDataTypeChangedHandler(DataTypeResponse dataTypeResponse)
    {
        if (dataTypeResponse is not null)
        {
            _dataTypeResponse = dataTypeResponse;
        }
        else
        {
            _dataTypeResponse = new DataTypeResponse();
        }

        ConfigureDisplayFields();
        ColumnApiRequest.UseOnlyDefaultValue = false;
        ColumnApiRequest.DefaultValue = null;
        ColumnApiRequest.ExampleValue = null;
        ColumnApiRequest.MaxDecimalPlaces = null;
        ColumnApiRequest.DisplayFormat = null;

        ColumnApiRequestChanged.InvokeAsync(ColumnApiRequest);
    }

    #endregion tdljform

    /// <summary>
    /// Each step sets its own flag from `_dataTypeResponse` alone, so they do not depend on one
    /// another's order.
    /// </summary>
    private void ConfigureDisplayFields()
    {
        ConfigureBooleanTypeFields();
        ConfigureMaxDecimalPlaces();
        ConfigureDisplayFormat();
        ConfigureDefaultValue();
    }

    /// <summary>
    /// Enables the editable display format for the Integer, DateTimeOffset and DateOnlyOffset
    /// types; every other type hides it.
    /// </summary>
    private void ConfigureDisplayFormat()
    {
        if(_dataTypeResponse.PrimitiveDataType == PrimitiveDataType.Integer
            || _dataTypeResponse.PrimitiveDataType == PrimitiveDataType.DateTimeOffset
            || _dataTypeResponse.PrimitiveDataType == PrimitiveDataType.DateOnlyOffset)
        {
            _enableDisplayFormat = true;
            return;
        }
        
        _enableDisplayFormat = false;
    }

    /// <summary>
    /// Boolean columns switch example and default values to the three-way radio groups.
    /// </summary>
    private void ConfigureBooleanTypeFields()
    {
        if (_dataTypeResponse?.PrimitiveDataType is PrimitiveDataType.Boolean)
        {
            _enableBooleanTypeFields = true;
            return;
        }

        _enableBooleanTypeFields = false;
    }

    /// <summary>
    /// Decimal columns get the max decimal places field and the "N" display format at submit.
    /// </summary>
    private void ConfigureMaxDecimalPlaces()
    {
        if (_dataTypeResponse?.PrimitiveDataType is PrimitiveDataType.Decimal)
        {
            _enableMaxDecimalPlaces = true;
            return;
        }

        _enableMaxDecimalPlaces = false;
    }

    /// <summary>
    /// True for every type except the two date types, including the empty placeholder and Boolean.
    /// </summary>
    private void ConfigureDefaultValue()
    {
        if (_dataTypeResponse is not null
            && _dataTypeResponse.PrimitiveDataType != PrimitiveDataType.DateTimeOffset
            && _dataTypeResponse.PrimitiveDataType != PrimitiveDataType.DateOnlyOffset)
        {
            _enableDefaultValue = true;
            return;
        }

        _enableDefaultValue = false;
    }

    #region Expected value range

    /// <summary>
    /// The dialog edits a copy, so closing it without a result leaves the request untouched. On a
    /// result, the fields are copied back one by one, so the request keeps its existing
    /// ExpectedValueRange instance.
    /// </summary>
    private async Task OpenExpectedValueRangeDialog()
    {
        #region internal methods

        // Copies the seven range fields by hand; a property not listed here would reach the dialog
        // with its default value.
        ExpectedValueRangeApiRequest Clone(ExpectedValueRangeApiRequest expectedValue)
        {
            return new ExpectedValueRangeApiRequest()
            {
                ExpectedValueRangeType = expectedValue.ExpectedValueRangeType,
                DecimalValue = expectedValue.DecimalValue,
                LowerTolerance = expectedValue.LowerTolerance,
                UpperTolerance = expectedValue.UpperTolerance,
                MinValue = expectedValue.MinValue,
                MaxValue = expectedValue.MaxValue,
                Regex = expectedValue.Regex,
            };
        }

        // "Add" when no range type is set yet, otherwise "Edit"; the title is passed to the dialog
        // as plain text.
        string GetExpectedValueRangeDialogTitle()
        {
            if (ColumnApiRequest.ExpectedValueRange.ExpectedValueRangeType == ExpectedValueRangeType.None)
            {
                return "Add Expected Value Range";
            }
            
            return "Edit Expected Value Range";
        }

        // The dialog opens in edit mode exactly when a range type other than None is already set.
        bool CheckExpectedValueRangeDialogEditMode()
        {
            if (ColumnApiRequest.ExpectedValueRange.ExpectedValueRangeType == ExpectedValueRangeType.None)
            {
                return false;
            }
            
            return true;
        }

        #endregion internal methods

        var clone = Clone(ColumnApiRequest.ExpectedValueRange);
        var dialogTitle = GetExpectedValueRangeDialogTitle();
        var editMode = CheckExpectedValueRangeDialogEditMode();

        // A null result means the dialog closed without confirming.
        var result = await VersionDesignerExpectedValueRangeDialog.Create(_dialogService, Localizer, dialogTitle, clone, editMode);

        if (result is not null)
        {
            ColumnApiRequest.ExpectedValueRange.ExpectedValueRangeType = result.ExpectedValueRangeType;
            ColumnApiRequest.ExpectedValueRange.DecimalValue = result.DecimalValue;
            ColumnApiRequest.ExpectedValueRange.LowerTolerance = result.LowerTolerance;
            ColumnApiRequest.ExpectedValueRange.UpperTolerance = result.UpperTolerance;
            ColumnApiRequest.ExpectedValueRange.MinValue = result.MinValue;
            ColumnApiRequest.ExpectedValueRange.MaxValue = result.MaxValue;
            ColumnApiRequest.ExpectedValueRange.Regex = result.Regex;

            // Rebuilds the description so the read-only field shows the new range on the next
            // render.
            ConfigureExpectedValueRangeDescription();
        }
    }

    /// <summary>
    /// Delete mode wins; otherwise Add when no range is set and Edit when one is.
    /// </summary>
    private string GetExptectedValueRangeAppIcon()
    {
        if (DeleteMode)
        {
            return DrasalixIcons.Delete;
        }
        else if (ColumnApiRequest.ExpectedValueRange.ExpectedValueRangeType == ExpectedValueRangeType.None)
        {
            return DrasalixIcons.Add;
        }
        else
        {
            return DrasalixIcons.Edit;
        }
    }

    /// <summary>
    /// Builds the range summary with the localizer, formatting the numbers or pattern into its
    /// localized text. With a localized text equal to its key, a MinMax range with MinValue 1 and
    /// MaxValue 5 yields "Min Value: '1', Max Value: '5'". None, and any range type not listed,
    /// keep "Not specified".
    /// </summary>
    private void ConfigureExpectedValueRangeDescription()
    {
        var description = Localizer["Not specified"].Value;
        switch (ColumnApiRequest.ExpectedValueRange.ExpectedValueRangeType)
        {
            case ExpectedValueRangeType.ExpectedValueWithTolerance:
                description = Localizer["Decimal Value: '{0}', Lower Tolerance: '{1}', Upper Tolerance: '{2}'", ColumnApiRequest.ExpectedValueRange.DecimalValue, ColumnApiRequest.ExpectedValueRange.LowerTolerance, ColumnApiRequest.ExpectedValueRange.UpperTolerance].Value;
                break;
            case ExpectedValueRangeType.MinMax:
                description = Localizer["Min Value: '{0}', Max Value: '{1}'", ColumnApiRequest.ExpectedValueRange.MinValue, ColumnApiRequest.ExpectedValueRange.MaxValue].Value;
                break;
            case ExpectedValueRangeType.RegularExpression:
                description = Localizer["Regex: '{0}'", ColumnApiRequest.ExpectedValueRange.Regex].Value;
                break;
            default:
                break;
        }

        _expectedValueRangeDescription = description;
    }

    #endregion Expected value range
}
