/*
 * Edits one whole-number journal value in a MudBlazor numeric field configured from a
 * JournalColumnResponse. OnInitialized runs first: in add mode it pushes the column default (or
 * null) into Value and out through ValueChanged. It also builds the required message and decides
 * whether the field is required or read-only. OnParametersSet then copies Value into the typed
 * _value the field shows, so a default set during initialization is what first appears. User edits
 * go through ValueChangedHandler back to the parent, and ValidateValue checks the required rule
 * and any MinMax range from the column.
 */
using System.Globalization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Localization;
using MudBlazor;
using Telerik.Blazor.Components;
using Prirovan.DigitalLabJournal.Application.DataTypes;
using Prirovan.DigitalLabJournal.Application.JournalVersions;
using Prirovan.DigitalLabJournal.Client.Contracts.Managers;
using Prirovan.DigitalLabJournal.Client.Contracts.Services;
using Prirovan.DigitalLabJournal.Client.Helpers;
using Prirovan.DigitalLabJournal.Client.Services;
using Prirovan.DigitalLabJournal.CrossCutting.Enums;

namespace Prirovan.DigitalLabJournal.Client.Components.Datatypes.SystemTypes.EditorTemplates
{
    public class AddIntValue : ComponentBase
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
        /// Set in OnInitialized from the column and read by BuildRenderTree and ValidateValue on
        /// each render and validation.
        /// </summary>
        private string _requiredErrorMessage;
        private int? _value;
        private bool _isInputRequired;
        private bool _readonly;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudNumericField<int?>>(0);
            builder.AddComponentParameter(1, "Value", _value);
            // Edits go to ValueChangedHandler rather than straight to _value, so _value changes
            // only when OnParametersSet runs again.
            builder.AddComponentParameter(2, "ValueChanged", EventCallback.Factory.Create<int?>(this, ValueChangedHandler));
            builder.AddComponentParameter(3, "Label", Column.Name);
            builder.AddComponentParameter(4, "Placeholder", Column?.ExampleValue ?? string.Empty);
            builder.AddComponentParameter(5, "HelperText", Column?.Description ?? string.Empty);
            builder.AddComponentParameter(6, "HelperTextOnFocus", true);
            builder.AddComponentParameter(7, "Variant", Variant.Outlined);
            builder.AddComponentParameter(8, "Margin", Margin.Dense);
            // With Immediate off, the numeric field commits the number when it loses focus rather
            // than on every keystroke.
            builder.AddComponentParameter(9, "Immediate", false);
            // The clear button is hidden whenever the field is read-only.
            builder.AddComponentParameter(10, "Clearable", !_readonly);
            builder.AddComponentParameter(11, "Required", _isInputRequired);
            builder.AddComponentParameter(12, "Adornment", Adornment.End);
            builder.AddComponentParameter(13, "AdornmentText", GetAdornmentText());
            builder.AddComponentParameter(14, "Format", GetDisplayFormat());
            builder.AddComponentParameter(15, "Validation", new Func<int?, IEnumerable<string>>(ValidateValue));
            builder.AddComponentParameter(16, "Culture", CultureInfo.CurrentCulture);
            builder.AddComponentParameter(17, "ReadOnly", _readonly);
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

            // Any value whose text parses as an int is accepted, such as the number 42 or the
            // string "42". Null, "4.5" or "abc" give an empty field.
            _value = int.TryParse(Value?.ToString(), out var result) ? result : null;
        }

        /// <summary>
        /// A non-empty default that parses as an int, say "10", sets Value to 10. An empty or
        /// unparsable default such as "ten" sets Value to null. The callback is started without
        /// being awaited because the callers are synchronous.
        /// </summary>
        private void ConfigureDefaultValue(string columnDefaultValue)
        {
            if(!string.IsNullOrEmpty(columnDefaultValue) && int.TryParse(columnDefaultValue, out var defaultValue))
            {
                Value = defaultValue;
                _ = ValueChanged.InvokeAsync(defaultValue);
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
        /// Yields every message that applies; an empty sequence means the value is valid.
        /// </summary>
        private IEnumerable<string> ValidateValue(int? value)
        {
            if(_isInputRequired && value is null)
                yield return _requiredErrorMessage;

            // Bounds are checked only for MinMax columns. A null value compares false against any
            // bound through lifted operators, so an empty field never gets a range message, only
            // the required one.
            if(Column.ExpectedValue?.ExpectedValueRangeType == ExpectedValueRangeType.MinMax)
            {
                // A bound is converted and used only if it is not below int.MinValue, or for the
                // maximum not above int.MaxValue; otherwise it is skipped. With a minimum of 5,
                // the value 3 yields the minimum message and 5 yields nothing.
                if(Column.ExpectedValue?.MinValue is not null && Column.ExpectedValue?.MinValue >= int.MinValue)
                {
                    var minValue = Convert.ToInt32(Column.ExpectedValue.MinValue);
                    if(value < minValue)
                        yield return Localizer["The Expected minimum value is '{0}'.", minValue];
                }

                if(Column.ExpectedValue?.MaxValue is not null && Column.ExpectedValue?.MaxValue <= int.MaxValue)
                {
                    var maxValue = Convert.ToInt32(Column.ExpectedValue.MaxValue);

                    if(value > maxValue)
                        yield return Localizer["The Expected maximum value is '{0}'.", maxValue];
                }
            }
        }

        /// <summary>
        /// The column's own format wins over its data type's format. Null leaves the numeric
        /// field's default formatting.
        /// </summary>
        private string GetDisplayFormat()
        {
            if(!string.IsNullOrEmpty(Column.DisplayFormat))
                return Column.DisplayFormat;
            if(Column.DataType != null && !string.IsNullOrEmpty(Column.DataType.DisplayFormat))
                return Column.DataType.DisplayFormat;
            return null;
        }

        /// <summary>
        /// The data type's unit, if any, is shown after the number; otherwise the adornment text is
        /// empty.
        /// </summary>
        private string GetAdornmentText()
        {
            if(Column.DataType != null && !string.IsNullOrEmpty(Column.DataType.Unit))
                return Column.DataType.Unit;
            return string.Empty;
        }

        /// <summary>
        /// Edits are dropped for default-only columns. Otherwise the new number, or null when
        /// cleared, is stored and passed to the parent.
        /// </summary>
        private async Task ValueChangedHandler(int? value)
        {
            if(Column.UseOnlyDefaultValue)
                return;

            Value = value;
            await ValueChanged.InvokeAsync(value);
        }

        /// <summary>
        /// Lets a parent holding a reference restore the column default. _value is not touched
        /// here, so the field shows the default only after a later OnParametersSet.
        /// </summary>
        public void ResetToDefaultValue()
        {
            ConfigureDefaultValue(Column.DefaultValue);
        }
    }
}
