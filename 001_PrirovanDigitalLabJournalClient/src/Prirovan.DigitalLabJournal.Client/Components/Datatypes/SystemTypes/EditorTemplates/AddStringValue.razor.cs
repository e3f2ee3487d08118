/*
 * Edits one text journal value in an auto-growing MudBlazor text field configured from a
 * JournalColumnResponse. OnInitialized applies the column default in add mode, builds the required
 * message and sets the required and read-only flags. OnParametersSet, which runs after it, then
 * copies Value into _value as text, so an initial default is what appears. Edits reach the parent
 * through ValueChangedHandler, and ValidateValue checks the required rule plus an optional regular
 * expression from the column.
 */
using System.Text.RegularExpressions;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Localization;
using MudBlazor;
using Prirovan.DigitalLabJournal.Application.DataTypes;
using Prirovan.DigitalLabJournal.Application.JournalVersions;
using Prirovan.DigitalLabJournal.Client.Contracts.Managers;
using Prirovan.DigitalLabJournal.Client.Contracts.Services;
using Prirovan.DigitalLabJournal.Client.Helpers;
using Prirovan.DigitalLabJournal.Client.Services;
using Prirovan.DigitalLabJournal.CrossCutting.Enums;

namespace Prirovan.DigitalLabJournal.Client.Components.Datatypes.SystemTypes.EditorTemplates
{
    public class AddStringValue : ComponentBase
    {
        [Parameter]
        public IStringLocalizer Localizer { get; set; }
        [Parameter]
        public JournalColumnResponse Column { get; set; }
        [Parameter]
        public object Value { get; set; }
        [Parameter]
        public EventCallback<object> ValueChanged { get; set; }
        [Parameter]
        public bool AddMode { get; set; }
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

        /// <summary>
        /// Set in OnInitialized from the column and read on each render and validation.
        /// </summary>
        private string _requiredErrorMessage;
        private string _value;
        private bool _isInputRequired;
        private bool _readonly;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudTextField<string>>(0);
            builder.AddComponentParameter(1, "Value", _value);
            builder.AddComponentParameter(2, "ValueChanged", EventCallback.Factory.Create<string>(this, ValueChangedHandler));
            builder.AddComponentParameter(3, "Label", Column.Name);
            builder.AddComponentParameter(4, "Placeholder", Column?.ExampleValue ?? string.Empty);
            builder.AddComponentParameter(5, "HelperText", Column?.Description ?? string.Empty);
            builder.AddComponentParameter(6, "HelperTextOnFocus", true);
            builder.AddComponentParameter(7, "Variant", Variant.Outlined);
            builder.AddComponentParameter(8, "Margin", Margin.Dense);
            // Immediate makes the field push its text on every keystroke, so the parent and
            // validation see partial input as it is typed.
            builder.AddComponentParameter(9, "Immediate", true);
            builder.AddComponentParameter(10, "AutoGrow", true);
            builder.AddComponentParameter(11, "Clearable", !_readonly);
            builder.AddComponentParameter(12, "Required", _isInputRequired);
            builder.AddComponentParameter(13, "Adornment", Adornment.End);
            builder.AddComponentParameter(14, "AdornmentText", GetAdornmentText());
            builder.AddComponentParameter(15, "Validation", new Func<string, IEnumerable<string>>(ValidateValue));
            builder.AddComponentParameter(16, "ReadOnly", _readonly);
            builder.CloseComponent();
        }

        protected override void OnInitialized()
        {
            base.OnInitialized();

            // Outside add mode the incoming Value is kept; in add mode it is replaced by the
            // column default.
            if(AddMode)
                ConfigureDefaultValue(Column.DefaultValue);

            ConfigureRequiredErrorMessage();

            ConfigureDefaultColumn();
        }

        protected override void OnParametersSet()
        {
            base.OnParametersSet();

            // Any non-null Value is turned into its text, so the number 7 shows as "7"; null
            // leaves the field empty.
            _value = Value?.ToString();
        }

        /// <summary>
        /// A non-empty default is used as given, with no parsing or pattern check. An empty or null
        /// default sets Value to null rather than to an empty string. The callback is not awaited
        /// because the callers are synchronous.
        /// </summary>
        private void ConfigureDefaultValue(string columnDefaultValue)
        {
            if(!string.IsNullOrEmpty(columnDefaultValue))
            {
                Value = columnDefaultValue;
                _ = ValueChanged.InvokeAsync(columnDefaultValue);
            }
            else
            {
                Value = null;
                _ = ValueChanged.InvokeAsync(null);
            }
        }

        private void ConfigureRequiredErrorMessage()
        {
            // The custom message is used as a localizer key and formatted with the column name, so
            // a {0} in it shows that name.
            if(!string.IsNullOrEmpty(Column.CustomInputRequiredErrormessage))
                _requiredErrorMessage = Localizer[Column.CustomInputRequiredErrormessage, Column.Name];
            else
                _requiredErrorMessage = Localizer["Please enter a value for '{0}'.", Column.Name];
        }

        private void ConfigureDefaultColumn()
        {
            // A column restricted to its default makes the field read-only and never required,
            // whatever IsInputRequired says.
            if(Column.UseOnlyDefaultValue)
            {
                _isInputRequired = false;
                _readonly = true;
            }
            else
            {
                _isInputRequired = Column.IsInputRequired;
                _readonly = false;
            }
        }

        /// <summary>
        /// Yields at most one message. Empty text can only get the required message, because the
        /// pattern check skips empty text.
        /// </summary>
        private IEnumerable<string> ValidateValue(string value)
        {
            if(_isInputRequired && string.IsNullOrEmpty(value))
                yield return _requiredErrorMessage;

            if(Column.ExpectedValue?.ExpectedValueRangeType == ExpectedValueRangeType.RegularExpression)
            {
                // Regex.IsMatch accepts a match anywhere in the text, so the pattern \d+ accepts
                // "ab12"; only a pattern anchored with ^ and $ tests the whole text. An invalid
                // pattern makes IsMatch throw.
                if(Column.ExpectedValue?.Regex is not null && !string.IsNullOrEmpty(value) && !Regex.IsMatch(value, Column.ExpectedValue.Regex))
                    yield return Localizer["The text does not have correct pattern."];
            }
        }

        private string GetAdornmentText()
        {
            // The data type's unit, if any, is shown at the end of the field; otherwise the
            // adornment text is empty.
            if(Column?.DataType != null && !string.IsNullOrEmpty(Column.DataType.Unit))
                return Column.DataType.Unit;
            return string.Empty;
        }

        /// <summary>
        /// Edits are dropped for default-only columns. Otherwise the new text is stored and passed
        /// to the parent.
        /// </summary>
        private async Task ValueChangedHandler(string value)
        {
            if(Column.UseOnlyDefaultValue)
                return;

            Value = value;
            await ValueChanged.InvokeAsync(value);
        }

        /// <summary>
        /// Restores the column default for a parent holding a reference. _value is refreshed only
        /// by a later OnParametersSet.
        /// </summary>
        public void ResetToDefaultValue()
        {
            ConfigureDefaultValue(Column.DefaultValue);
        }
    }
}
