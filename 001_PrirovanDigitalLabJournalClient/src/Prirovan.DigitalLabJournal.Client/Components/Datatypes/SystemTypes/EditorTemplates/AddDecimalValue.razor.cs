/*
 * Renders a decimal input for one journal column as a MudBlazor numeric field and keeps it in sync
 * with a parent through the Value/ValueChanged pair. Initialization can push the column default to
 * the parent in add mode, then builds the required-field message and decides whether the field is
 * required or locked read-only. Each parameter update re-parses Value into the field's nullable
 * decimal, so the parent stays the owner of the value. Validation is a lazy sequence that checks
 * required input, min/max or tolerance ranges, and the allowed number of decimal places.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Localization;
using MudBlazor;
using System.Globalization;
using Prirovan.DigitalLabJournal.Application.DataTypes;
using Prirovan.DigitalLabJournal.Application.JournalVersions;
using Prirovan.DigitalLabJournal.Client.Contracts.Managers;
using Prirovan.DigitalLabJournal.Client.Contracts.Services;
using Prirovan.DigitalLabJournal.Client.Helpers;
using Prirovan.DigitalLabJournal.Client.Services;
using Prirovan.DigitalLabJournal.CrossCutting.Enums;
using Prirovan.DigitalLabJournal.CrossCutting.Extensions;
using Prirovan.DigitalLabJournal.CrossCutting.Helpers;

namespace Prirovan.DigitalLabJournal.Client.Components.Datatypes.SystemTypes.EditorTemplates;

public class AddDecimalValue : ComponentBase {
    [Inject] private DecimalConvertor _decimalConvertor { get; set; }
    [Inject] private NavigationHistory _navigationHistory { get; set; }
    [Inject] private NavigationManager _navigationManager { get; set; }
    [Inject] private ISnackbar _snackbar { get; set; }
    [Inject] private IDialogService _dialogService { get; set; }
    [Inject] private IBreadcrumbService _breadcrumbService { get; set; }
    [Inject] private ClientNavigationUrls _clientUrls { get; set; }
    [Inject] private IAppStateManager _appStateManager { get; set; }
    private string _requiredErrorMessage;
    private decimal? _value;
    private bool _isInputRequired;
    private bool _readonly;

    [Parameter] public IStringLocalizer Localizer { get; set; }
    [Parameter] public JournalColumnResponse Column { get; set; }
    [Parameter] public object Value { get; set; }
    [Parameter] public EventCallback<object> ValueChanged { get; set; }
    [Parameter] public bool AddMode { get; set; }

    /// <summary>
    /// Rebuilds the field from private state on every render; the fixed sequence numbers are what
    /// Blazor uses to diff attributes between renders.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder) {
        builder.OpenComponent<MudNumericField<decimal?>>(0);
        builder.AddAttribute(1, "Value", _value);
        builder.AddAttribute(2, "ValueChanged", EventCallback.Factory.Create<decimal?>(this, ValueChangedHandler));
        builder.AddAttribute(3, "Label", Column.Name);
        builder.AddAttribute(4, "Placeholder", Column?.ExampleValue ?? string.Empty);
        builder.AddAttribute(5, "HelperText", Column?.Description ?? string.Empty);
        builder.AddAttribute(6, "HelperTextOnFocus", true);
        builder.AddAttribute(7, "Variant", Variant.Outlined);
        builder.AddAttribute(8, "Margin", Margin.Dense);
        // With Immediate off, the numeric field commits its value on blur or Enter rather than on
        // every keystroke.
        builder.AddAttribute(9, "Immediate", false);
        builder.AddAttribute(10, "Clearable", !_readonly);
        builder.AddAttribute(11, "Required", _isInputRequired);
        builder.AddAttribute(12, "Adornment", Adornment.End);
        builder.AddAttribute(13, "AdornmentText", GetAdornmentText());
        // MudBlazor calls this with the field's current value; each yielded string is shown as a
        // separate error.
        builder.AddAttribute(14, "Validation", new Func<decimal?, IEnumerable<string>>(ValidateValue));
        builder.AddAttribute(15, "Culture", CultureInfo.CurrentCulture);
        builder.AddAttribute(16, "ReadOnly", _readonly);
        builder.CloseComponent();
    }

    /// <summary>
    /// OnInitialized runs before the first OnParametersSet, so a default written to Value here is
    /// parsed into _value and shown on the first render.
    /// </summary>
    protected override void OnInitialized() {
        base.OnInitialized();
        if (AddMode) {
            ConfigureDefaultValue(Column.DefaultValue);
        }
        ConfigureRequiredErrorMessage();
        ConfigureDefaultColumn();
    }

    protected override void OnParametersSet() {
        base.OnParametersSet();
        // Value is an untyped object, so it goes through ToString and TryParse; 3.5m becomes "3.5"
        // and back, while null or unparseable input leaves the field empty.
        _value = decimal.TryParse(Value?.ToString(), out var result) ? result : null;
    }

    /// <summary>
    /// A default of "12.5" sets Value to 12.5 and notifies the parent; an empty or unparseable
    /// default clears both to null.
    /// </summary>
    private void ConfigureDefaultValue(string columnDefaultValue) {
        if (!string.IsNullOrEmpty(columnDefaultValue) && decimal.TryParse(columnDefaultValue, out var result)) {
            Value = result;
            ValueChanged.InvokeAsync(result);
            return;
        }
        Value = null;
        ValueChanged.InvokeAsync(null);
    }

    /// <summary>
    /// A custom message is used as the localizer key, with the column name supplied as its {0}
    /// argument.
    /// </summary>
    private void ConfigureRequiredErrorMessage() {
        if (!string.IsNullOrEmpty(Column.CustomInputRequiredErrormessage)) {
            _requiredErrorMessage = Localizer[Column.CustomInputRequiredErrormessage, Column.Name];
            return;
        }
        _requiredErrorMessage = Localizer["Please enter a value for '{0}'.", Column.Name];
    }

    /// <summary>
    /// Default-only columns become read-only and non-clearable, and are never required because the
    /// user cannot enter anything.
    /// </summary>
    private void ConfigureDefaultColumn() {
        if (Column.UseOnlyDefaultValue) {
            _isInputRequired = false;
            _readonly = true;
            return;
        }
        _isInputRequired = Column.IsInputRequired;
        _readonly = false;
    }

    /// <summary>
    /// Null values compare false in the lifted range checks, so an empty field fails only the
    /// required rule.
    /// </summary>
    private IEnumerable<string> ValidateValue(decimal? value) {
        if (_isInputRequired && !value.HasValue) {
            yield return _requiredErrorMessage;
        }

        // With a minimum of 2, a value of 1.5 yields the minimum message.
        if (Column.ExpectedValue?.ExpectedValueRangeType == ExpectedValueRangeType.MinMax
            && Column.ExpectedValue?.MinValue != null
            && value < Column.ExpectedValue?.MinValue) {
            yield return Localizer["The expected minimum value is '{0}'.", Column.ExpectedValue?.MinValue];
        }

        if (Column.ExpectedValue?.MaxValue != null
            && value > Column.ExpectedValue?.MaxValue
            && Column.ExpectedValue?.ExpectedValueRangeType == ExpectedValueRangeType.MinMax) {
            yield return Localizer["The expected maximum value is '{0}'.", Column.ExpectedValue?.MaxValue];
        }

        // Math.Abs makes the tolerance sign irrelevant: expected 10 with a lower tolerance of -0.5
        // or 0.5 gives a floor of 9.5, so 9.4 fails. A null DecimalValue makes the bound null and
        // the check false.
        if (Column.ExpectedValue?.ExpectedValueRangeType == ExpectedValueRangeType.ExpectedValueWithTolerance) {
            if (Column.ExpectedValue?.LowerTolerance != null
            && Column.ExpectedValue.LowerTolerance != null
            && value < Column.ExpectedValue?.DecimalValue - Math.Abs((decimal)Column.ExpectedValue?.LowerTolerance)) {
                yield return Localizer["The expected lower tolerance is '{0}' for the value of '{1}'.", Column.ExpectedValue.LowerTolerance,
                    Column.ExpectedValue.DecimalValue];
            }

            if (Column.ExpectedValue?.UpperTolerance != null
            && Column.ExpectedValue.UpperTolerance != null
            && value > Column.ExpectedValue?.DecimalValue + Math.Abs((decimal)Column.ExpectedValue?.UpperTolerance)) {
                yield return Localizer["The expected upper tolerance is '{0}' for the value of '{1}'.", Column.ExpectedValue.UpperTolerance,
                    Column.ExpectedValue.DecimalValue];
            }
        }
        // The decimal-place rule is skipped when the field is empty or the column sets no limit.
        if (!value.HasValue || Column.MaxDecimalPlaces == null) {
            yield break;
        }
        // With MaxDecimalPlaces 2, a value whose place count comes back as 3 (such as 1.234)
        // yields the message.
        if (_decimalConvertor.ConvertToDecimal(value).GetDecimalPlaces()
            > Column.MaxDecimalPlaces) {
            yield return Localizer["{0} should have maximum '{1}' decimal points.", Column.Name, Column.MaxDecimalPlaces];
        }
    }

    /// <summary>
    /// The data type's unit, if any, appears as text after the number.
    /// </summary>
    private string GetAdornmentText() {
        if (Column.DataType != null && !string.IsNullOrEmpty(Column.DataType.Unit)) {
            return Column.DataType.Unit;
        }
        return string.Empty;
    }

    /// <summary>
    /// Edits to default-only columns are dropped; otherwise the parent is notified and hands the
    /// value back as a parameter.
    /// </summary>
    private async Task ValueChangedHandler(decimal? value) {
        if (Column.UseOnlyDefaultValue) {
            return;
        }
        Value = value;
        await ValueChanged.InvokeAsync(value);
    }

    /// <summary>
    /// Lets the parent restore the default at any time, regardless of AddMode; a column without a
    /// parseable default is reset to null.
    /// </summary>
    public void ResetToDefaultValue() => ConfigureDefaultValue(Column.DefaultValue);
}
