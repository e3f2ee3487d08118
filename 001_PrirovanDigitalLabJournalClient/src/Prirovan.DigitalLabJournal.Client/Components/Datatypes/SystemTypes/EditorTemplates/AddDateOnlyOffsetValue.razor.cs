/*
 * Edits a date for a journal column through a MudBlazor date picker and reports it to the parent
 * as a local DateTimeOffset. On first render in add mode it seeds the value from the column
 * default, and it always prepares a short-date example. Each parameter update reparses Value into
 * the picker's DateTime. User changes and resets go through MakeDateTimeOffset, then ValueChanged.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Localization;
using MudBlazor;
using System;
using System.Threading.Tasks;
using Prirovan.DigitalLabJournal.Application.JournalVersions;


namespace Prirovan.DigitalLabJournal.Client.Components.Datatypes.SystemTypes.EditorTemplates;
public partial class AddDateOnlyOffsetValue
{
    private MudDatePicker _picker;
    private DateTime? _value;
    private string? _exampleValue;

    [Parameter]
    public required IStringLocalizer Localizer { get; set; }

    [Parameter]
    public required JournalColumnResponse Column { get; set; }

    [Parameter]
    public object? Value { get; set; }

    [Parameter]
    public EventCallback<object?> ValueChanged { get; set; }

    // A value, which indicates, if the editor template is running in mode for adding mode or edit mode
    [Parameter]
    public bool AddMode { get; set; }

    protected override void OnInitialized()
    {
        base.OnInitialized();

        if (AddMode)
        {
            ConfigureDefaultValue(Column.DefaultValue);
        }

        ConfigureExampleValue(Column.ExampleValue);
    }

    protected override void OnParametersSet()
    {
        base.OnParametersSet();

        // Value is turned to text and reparsed, so null or unparsable input leaves the picker
        // empty instead of throwing.
        _value = DateTime.TryParse(Value is not null
            ? Value.ToString()
            : null, out var localDateTime)
                ? (DateTime?)localDateTime
                : null;
    }

    private void ConfigureDefaultValue(string? columnDefaultValue)
    {
        if (!string.IsNullOrEmpty(columnDefaultValue)
            && DateTime.TryParse(columnDefaultValue, out var defaultDateTime))
        {
            Value = MakeDateTimeOffset(defaultDateTime);
            // OnInitialized is synchronous, so the callback task is started and not awaited.
            _ = ValueChanged.InvokeAsync(Value);
        }
        else
        {
            Value = null;
            _ = ValueChanged.InvokeAsync(null);
        }
    }

    private void ConfigureExampleValue(string? columnExampleValue)
    {
        if (!string.IsNullOrEmpty(columnExampleValue) && DateTime.TryParse(columnExampleValue, out var exampleDateTime))
        {
            // The example uses the current culture's short date format.
            _exampleValue = exampleDateTime.ToShortDateString();
        }
        else
        {
            _exampleValue = null;
        }
    }

    private async Task Today()
    {
        await _picker.GoToDate(DateTime.Today, true);
        await _picker.CloseAsync(true);
    }

    private string GetRequiredErrorMessage()
    {
        if (!string.IsNullOrEmpty(Column.CustomInputRequiredErrormessage))
        {
            // The custom text is the localizer key, with the column name as format argument {0}.
            return Localizer[Column.CustomInputRequiredErrormessage, Column.Name];
        }

        return Localizer["Please enter a value for '{0}'.", Column.Name];
    }

    private async Task ValueChangedHandler(DateTime? value)
    {
        Value = MakeDateTimeOffset(value);

        await ValueChanged.InvokeAsync(Value);
    }

    private DateTimeOffset? MakeDateTimeOffset(DateTime? dateTime)
    {
        if (!dateTime.HasValue)
        {
            return null;
        }

        // For a DateTime of Local or Unspecified kind the machine's offset is used; for a UTC
        // DateTime of 10:00 on a +02:00 machine, the result is 12:00+02:00.
        return new DateTimeOffset(dateTime.Value).ToLocalTime();
    }

    public void ResetToDefaultValue()
    {
        ConfigureDefaultValue(Column.DefaultValue);
    }
}
