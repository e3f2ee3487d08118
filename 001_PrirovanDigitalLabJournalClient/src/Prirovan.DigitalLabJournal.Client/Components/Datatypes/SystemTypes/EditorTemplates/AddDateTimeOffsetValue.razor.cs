/*
 * Edits a date-and-time column value through two MudBlazor pickers, one for the date and one for
 * the time, placed inside a labelled outlined field. On initialization the incoming Value, or in
 * add mode the column default, is parsed and split into the _dateValue and _timeValue fields that
 * feed the pickers, and the column's example value becomes their placeholders. Each picker change
 * recombines both fields into a local DateTimeOffset, splits it again so the fields match what is
 * stored, and reports it through ValueChanged. Each picker becomes required once the other holds a
 * value, or whenever the column requires input, so date and time are entered or cleared together.
 */
using System.Globalization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using MudBlazor;
using Prirovan.DigitalLabJournal.Application.JournalVersions;
using Prirovan.DigitalLabJournal.Client.Contracts.Managers;
using Prirovan.DigitalLabJournal.Client.Contracts.Services;
using Prirovan.DigitalLabJournal.Client.Helpers;
using Prirovan.DigitalLabJournal.Client.Services;

namespace Prirovan.DigitalLabJournal.Client.Components.Datatypes.SystemTypes.EditorTemplates;
public class AddDateTimeOffsetValue : ComponentBase
{
    #region Injections

    [Inject] private NavigationHistory _navigationHistory { get; set; } = null!;
    [Inject] private NavigationManager _navigationManager { get; set; } = null!;
    [Inject] private ISnackbar _snackbar { get; set; } = null!;
    [Inject] private IDialogService _dialogService { get; set; } = null!;
    [Inject] private IBreadcrumbService _breadcrumbService { get; set; } = null!;
    [Inject] private ClientNavigationUrls _clientUrls { get; set; } = null!;
    [Inject] private IAppStateManager _appStateManager { get; set; } = null!;

    #endregion Injections

    #region Variables

    /// <summary>
    /// References captured while rendering (sequence 54 and 86). The Cancel and Today buttons use
    /// them to close or move the open picker dialog.
    /// </summary>
    private MudDatePicker _pickerDate = null!;
    private MudTimePicker _pickerTime = null!;
    /// <summary>
    /// Split halves of the current value, where null means that half is empty. They are assigned
    /// only in ConfigureDateTimeValue, so after any change they mirror the value that was last
    /// reported.
    /// </summary>
    private DateTime? _dateValue;
    private TimeSpan? _timeValue;
    /// <summary>
    /// Placeholder texts for the two pickers, or null when the column has no parseable example.
    /// </summary>
    private string? _dateExampleValue;
    private string? _timeExampleValue;

    [Parameter]
    public IStringLocalizer Localizer { get; set; } = null!;

    [Parameter]
    public JournalColumnResponse Column { get; set; } = null!;

    /// <summary>
    /// Read only through its ToString when parsing, so a DateTime, a DateTimeOffset or a date
    /// string are all accepted. It is written back as a DateTimeOffset, a DateTime or null.
    /// </summary>
    [Parameter]
    public object? Value { get; set; } = null!;

    [Parameter]
    public EventCallback<object?> ValueChanged { get; set; }

    /// <summary>
    /// When true, initialization replaces whatever Value was passed with the column default.
    /// </summary>
    [Parameter]
    public bool AddMode { get; set; }

    #endregion Variables

    #region Rendering

    /// <summary>
    /// Builds the markup by hand. The pickers are passed as the field's ChildContent so they sit
    /// inside one outlined, labelled box.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudField>(0);
        builder.AddComponentParameter(1, "Label", Column.Name);
        builder.AddComponentParameter(2, "Variant", Variant.Outlined);
        builder.AddComponentParameter(3, "Margin", Margin.Dense);
        builder.AddComponentParameter(4, "InnerPadding", false);
        builder.AddComponentParameter(5, "ChildContent", (RenderFragment)BuildPickers);
        builder.CloseComponent();
    }

    private void BuildPickers(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudPaper>(6);
        builder.AddComponentParameter(7, "Elevation", 0);
        builder.AddComponentParameter(8, "Class", "d-flex gap-3");
        builder.AddComponentParameter(9, "ChildContent", (RenderFragment)BuildPickerContent);
        builder.CloseComponent();
    }

    /// <summary>
    /// Sequence numbers rise within each builder, and the gaps 26–53 and 70–85 are taken by the
    /// action fragments, so every number in the tree is distinct.
    /// </summary>
    private void BuildPickerContent(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudDatePicker>(10);
        builder.AddComponentParameter(11, "Date", _dateValue);
        builder.AddComponentParameter(12, "DateChanged", EventCallback.Factory.Create<DateTime?>(this, DateValueChangedHandler));
        builder.AddComponentParameter(13, "Label", (string)Localizer["Date"]);
        builder.AddComponentParameter(14, "Placeholder", _dateExampleValue ?? string.Empty);
        builder.AddComponentParameter(15, "Variant", Variant.Text);
        builder.AddComponentParameter(16, "Margin", Margin.Dense);
        builder.AddComponentParameter(17, "PickerVariant", PickerVariant.Dialog);
        builder.AddComponentParameter(18, "Clearable", true);
        builder.AddComponentParameter(19, "ShowWeekNumbers", true);
        builder.AddComponentParameter(20, "DisplayMonths", 2);
        builder.AddComponentParameter(21, "AutoClose", true);
        builder.AddComponentParameter(22, "Culture", CultureInfo.CurrentUICulture);
        // The date is required if the column demands input or a time is already set. This mirrors
        // the time picker's rule below.
        builder.AddComponentParameter(23, "Required", Column.IsInputRequired || _timeValue.HasValue);
        builder.AddComponentParameter(24, "RequiredError", GetRequiredErrorMessage("Date"));
        // The picker argument is ignored; the actions reach the picker through the captured
        // _pickerDate field instead.
        builder.AddComponentParameter(25, "PickerActions", (RenderFragment<MudPicker<DateTime?>>)(_ => BuildDatePickerActions));
        builder.AddComponentReferenceCapture(54, value => _pickerDate = (MudDatePicker)value);
        builder.CloseComponent();

        builder.OpenComponent<MudTimePicker>(56);
        builder.AddComponentParameter(57, "Time", _timeValue);
        builder.AddComponentParameter(58, "TimeChanged", EventCallback.Factory.Create<TimeSpan?>(this, TimeValueChangedHandler));
        builder.AddComponentParameter(59, "Label", (string)Localizer["Time"]);
        builder.AddComponentParameter(60, "Placeholder", _timeExampleValue ?? string.Empty);
        builder.AddComponentParameter(61, "Variant", Variant.Text);
        builder.AddComponentParameter(62, "Margin", Margin.Dense);
        builder.AddComponentParameter(63, "PickerVariant", PickerVariant.Dialog);
        builder.AddComponentParameter(64, "Clearable", true);
        builder.AddComponentParameter(65, "AutoClose", true);
        builder.AddComponentParameter(66, "Culture", CultureInfo.CurrentUICulture);
        builder.AddComponentParameter(67, "Required", Column.IsInputRequired || _dateValue.HasValue);
        builder.AddComponentParameter(68, "RequiredError", GetRequiredErrorMessage("Time"));
        builder.AddComponentParameter(69, "PickerActions", (RenderFragment<MudPicker<TimeSpan?>>)(_ => BuildTimePickerActions));
        builder.AddComponentReferenceCapture(86, value => _pickerTime = (MudTimePicker)value);
        builder.CloseComponent();
    }

    /// <summary>
    /// Custom dialog actions for the date picker: an optional info alert showing the column
    /// description, then Today and Cancel buttons side by side.
    /// </summary>
    private void BuildDatePickerActions(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudPaper>(26);
        builder.AddComponentParameter(27, "Elevation", 0);
        builder.AddComponentParameter(28, "Class", "d-flex flex-column flex-grow-1 gap-3");
        builder.AddComponentParameter(29, "ChildContent", (RenderFragment)(content =>
        {
            if (!string.IsNullOrEmpty(Column.Description))
            {
                content.OpenComponent<MudAlert>(30);
                content.AddComponentParameter(31, "Severity", Severity.Info);
                content.AddComponentParameter(32, "Dense", true);
                content.AddComponentParameter(33, "ChildContent", (RenderFragment)(alert => alert.AddContent(34, Column.Description)));
                content.CloseComponent();
            }

            content.OpenComponent<MudPaper>(35);
            content.AddComponentParameter(36, "Elevation", 0);
            content.AddComponentParameter(37, "Class", "d-flex flex-grow-1 gap-3");
            content.AddComponentParameter(38, "ChildContent", (RenderFragment)(buttons =>
            {
                buttons.OpenComponent<MudButton>(39);
                buttons.AddComponentParameter(40, "Variant", Variant.Outlined);
                buttons.AddComponentParameter(41, "FullWidth", true);
                buttons.AddComponentParameter(42, "Color", Color.Default);
                buttons.AddComponentParameter(43, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, TodayDate));
                buttons.AddComponentParameter(44, "ChildContent", (RenderFragment)(text => text.AddContent(45, (string)Localizer["Today"])));
                buttons.CloseComponent();

                buttons.OpenComponent<MudButton>(47);
                buttons.AddComponentParameter(48, "Variant", Variant.Filled);
                buttons.AddComponentParameter(49, "FullWidth", true);
                buttons.AddComponentParameter(50, "Color", Color.Default);
                // Passing false closes the dialog without submitting, so the picked date stays
                // unchanged.
                buttons.AddComponentParameter(51, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => _pickerDate.CloseAsync(false)));
                buttons.AddComponentParameter(52, "ChildContent", (RenderFragment)(text => text.AddContent(53, (string)Localizer["Cancel"])));
                buttons.CloseComponent();
            }));
            content.CloseComponent();
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// Same layout as the date actions, but with only a Cancel button.
    /// </summary>
    private void BuildTimePickerActions(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudPaper>(70);
        builder.AddComponentParameter(71, "Elevation", 0);
        builder.AddComponentParameter(72, "Class", "d-flex flex-column flex-grow-1 gap-3");
        builder.AddComponentParameter(73, "ChildContent", (RenderFragment)(content =>
        {
            if (!string.IsNullOrEmpty(Column.Description))
            {
                content.OpenComponent<MudAlert>(74);
                content.AddComponentParameter(75, "Severity", Severity.Info);
                content.AddComponentParameter(76, "Dense", true);
                content.AddComponentParameter(77, "ChildContent", (RenderFragment)(alert => alert.AddContent(78, Column.Description)));
                content.CloseComponent();
            }

            content.OpenComponent<MudButton>(79);
            content.AddComponentParameter(80, "Variant", Variant.Filled);
            content.AddComponentParameter(81, "FullWidth", true);
            content.AddComponentParameter(82, "Color", Color.Default);
            content.AddComponentParameter(83, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => _pickerTime.CloseAsync(false)));
            content.AddComponentParameter(84, "ChildContent", (RenderFragment)(text => text.AddContent(85, (string)Localizer["Cancel"])));
            content.CloseComponent();
        }));
        builder.CloseComponent();
    }

    #endregion Rendering

    #region Component

    /// <summary>
    /// ConfigureValue runs first so that in add mode the default overwrites any parsed Value. The
    /// example placeholders are independent of both.
    /// </summary>
    protected override void OnInitialized()
    {
        base.OnInitialized();

        ConfigureValue();

        if (AddMode)
        {
            ConfigureDefaultValue(Column.DefaultValue);
        }

        ConfigureExampleValue(Column.ExampleValue);
    }

    private void ConfigureValue()
    {
        if (Value == null)
        {
            return;
        }

        // An unparseable Value leaves both halves null, so the pickers start empty and
        // ValueChanged is not raised.
        if (DateTime.TryParse(Value.ToString(), out var dateTime))
        {
            ConfigureDateTimeValue(dateTime);
        }
    }

    /// <summary>
    /// Pushes the parsed default, or null, to both Value and the parent. With an empty or
    /// unparseable default, add mode therefore starts with a cleared value.
    /// </summary>
    private void ConfigureDefaultValue(string? columnDefaultValue)
    {
        if (!string.IsNullOrEmpty(columnDefaultValue) && DateTime.TryParse(columnDefaultValue, out var dateTime))
        {
            Value = dateTime;
            ValueChanged.InvokeAsync(dateTime);

            ConfigureDateTimeValue(dateTime);
        }
        else 
        { 
            ConfigureDateTimeValue(null);

            Value = null;
            ValueChanged.InvokeAsync(null);
        }
    }

    private void ConfigureExampleValue(string? columnExampleValue)
    {
        // Example values are shown in the current culture's short date and time formats, one half
        // per picker.
        if (!string.IsNullOrEmpty(columnExampleValue) && DateTime.TryParse(columnExampleValue, out var dateTime))
        {
            _dateExampleValue = dateTime.ToShortDateString();
            _timeExampleValue = dateTime.ToShortTimeString();
        }
        else
        {
            _dateExampleValue = null;
            _timeExampleValue = null;
        }
    }

    /// <summary>
    /// Accepts anything whose ToString parses as a DateTimeOffset. Date 0001-01-02 is the marker
    /// MakeDateTimeOffset uses for a time without a date, and a zero time of day is taken as no
    /// time. So a midnight value yields only a date, and a marker-date value yields only a time.
    /// </summary>
    private void ConfigureDateTimeValue(object? value)
    {
        if (DateTimeOffset.TryParse(value?.ToString(), out var offset))
        {
            // offset.Date is the clock date in the value's own offset, so it matches the day the
            // user picked.
            _dateValue = offset.Date == default(DateTime).AddDays(1) ? null : offset.Date;
            _timeValue = offset.TimeOfDay == default ? null : offset.TimeOfDay;
        }
        else
        {
            _dateValue = null;
            _timeValue = null;
        }
    }

    /// <summary>
    /// Jumps the calendar to today, then closes the dialog with the default CloseAsync behaviour,
    /// unlike Cancel, which passes false.
    /// </summary>
    private async Task TodayDate()
    {
        await _pickerDate.GoToDate(DateTime.Today);
        await _pickerDate.CloseAsync();
    }

    /// <summary>
    /// When the column is optional and exactly one half is filled, the message asks for both
    /// together. Otherwise it uses the column's custom message, or a generic one, formatted with
    /// Column.Name. For example, type "Time" gives "Please enter a Time for '{0}'." with the name
    /// filled in.
    /// </summary>
    private string GetRequiredErrorMessage(string type)
    {
        if (Column.IsInputRequired == false &&
            (!_dateValue.HasValue || !_timeValue.HasValue))
        {
            return Localizer["Please enter or clear both date and time together."];
        }
        else
        {
            if (!string.IsNullOrEmpty(Column.CustomInputRequiredErrormessage))
                return Localizer[Column.CustomInputRequiredErrormessage, Column.Name];
            else
                return Localizer["Please enter a " + type + " for '{0}'.", Column.Name];
        }
    }

    private void DateValueChangedHandler(DateTime? dateValue)
    {
        // Combines the new date with the current time, then re-splits it, so the fields hold
        // exactly what is reported.
        var newValue = MakeDateTimeOffset(dateValue, _timeValue);

        ConfigureDateTimeValue(newValue);

        Value = newValue;
        ValueChanged.InvokeAsync(newValue);
    }

    private void TimeValueChangedHandler(TimeSpan? timeValue)
    {
        // Mirror of the date handler: the new time is combined with the current date.
        var newValue = MakeDateTimeOffset(_dateValue, timeValue);

        ConfigureDateTimeValue(newValue);

        Value = newValue;
        ValueChanged.InvokeAsync(newValue);
    }

    /// <summary>
    /// Returns null only when both halves are null. Milliseconds are dropped because only hours,
    /// minutes and seconds are copied, so a time of 14:30:15.250 on day D gives D at 14:30:15.
    /// </summary>
    private DateTimeOffset? MakeDateTimeOffset(DateTime? dateValue, TimeSpan? timeValue)
    {
        DateTime? dateTime = null;

        if (dateValue != null && timeValue != null)
        {
            dateTime = new DateTime(dateValue!.Value.Year, dateValue!.Value.Month, dateValue.Value.Day, timeValue!.Value.Hours, timeValue!.Value.Minutes, timeValue!.Value.Seconds);
        }
        else if (dateValue != null)
        {
            var date = new DateOnly(dateValue!.Value.Year, dateValue!.Value.Month, dateValue.Value.Day);
            // A date alone becomes midnight. ConfigureDateTimeValue reads that zero time back as
            // no time, so the time picker stays empty.
            dateTime = new DateTime(date, new TimeOnly());
        }
        else if (timeValue != null)
        {
            TimeOnly time = new TimeOnly(timeValue!.Value.Hours, timeValue!.Value.Minutes, timeValue!.Value.Seconds);
            DateOnly date = new DateOnly();
            // A time alone is placed on 0001-01-02 rather than on the minimum date. The spare day
            // keeps the UTC equivalent at or above DateTime.MinValue when the local offset is
            // positive, since the DateTimeOffset constructor would otherwise throw.
            dateTime = new DateTime(date.AddDays(1), time);
        }

        if (dateTime == null)
        {
            return null;
        }

        // The DateTime has an unspecified kind, so the constructor attaches the local offset, and
        // ToLocalTime keeps the same clock time.
        var newValue = new DateTimeOffset(dateTime.Value).ToLocalTime();

        return newValue;
    }

    /// <summary>
    /// Public entry point to reapply the column default. It raises ValueChanged in the same way add
    /// mode does on initialization.
    /// </summary>
    public void ResetToDefaultValue()
    {
        ConfigureDefaultValue(Column.DefaultValue);
    }
    #endregion Component
}
