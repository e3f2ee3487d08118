/*
 * Editor for a journal column that holds an optional yes/no value. In add mode, initialization
 * seeds the value from the column's default string and reports it through ValueChanged. Each
 * parameter update then parses the parent's Value into _value. User choices go back through
 * ValueChangedHandler, and ResetToDefaultValue applies the column default again.
 */
using FluentValidation;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Localization;
using MudBlazor;
using System;
using System.Threading.Tasks;
using Prirovan.DigitalLabJournal.Application.JournalVersions;
using Prirovan.DigitalLabJournal.Client.Contracts.Managers;
using Prirovan.DigitalLabJournal.Client.Contracts.Services;
using Prirovan.DigitalLabJournal.Client.Helpers;
using Prirovan.DigitalLabJournal.Client.Services;
using Prirovan.DigitalLabJournal.CrossCutting.Exceptions;

namespace Prirovan.DigitalLabJournal.Client.Components.Datatypes.SystemTypes.EditorTemplates;

public partial class AddBoolValue
{

    [Parameter]
    public IStringLocalizer Localizer { get; set; } = null!;

    [Parameter]
    public JournalColumnResponse Column { get; set; } = null!;

    [Parameter]
    public object? Value { get; set; }

    [Parameter]
    public EventCallback<object?> ValueChanged { get; set; }

    [Parameter]
    public bool AddMode { get; set; }

    private bool? _value;

    /// <summary>
    /// Stays "---" until a parsable default is found, then becomes "Yes" or "No".
    /// </summary>
    private string _useDefaultColumnRadioName = "---";

    protected override void OnInitialized()
    {
        base.OnInitialized();

        if (AddMode)
        {
            ConfigureDefaultValue(Column.DefaultValue);
        }
    }

    protected override void OnParametersSet()
    {
        base.OnParametersSet();
        // A bool true or the string "True" both give "True" and parse to true. Null or "abc" give
        // null, meaning no selection.
        _value = bool.TryParse(Value?.ToString(), out var boolvalue) ? boolvalue : null;
    }

    private void ConfigureDefaultValue(string? columnDefaultValue)
    {
        // A default of "false" sets Value to false and the name to "No". An empty or unparsable
        // default clears the value to null.
        if (!string.IsNullOrEmpty(columnDefaultValue) && bool.TryParse(columnDefaultValue, out var columnDefaultBoolValue))
        {
            Value = columnDefaultBoolValue;
            _useDefaultColumnRadioName = columnDefaultBoolValue ? "Yes" : "No";

            ValueChanged.InvokeAsync(columnDefaultBoolValue);
        }
        else
        {
            Value = null;
            ValueChanged.InvokeAsync(null);
        }
    }

    private string GetRequiredErrorMessage()
    {
        if (!string.IsNullOrEmpty(Column.CustomInputRequiredErrormessage))
        {
            // The custom message is used as the localization key, with the column name filling
            // {0}.
            return Localizer[Column.CustomInputRequiredErrormessage, Column.Name];
        }
        else
        {
            return Localizer["Please select a value for '{0}'.", Column.Name];
        }
    }

    private async Task ValueChangedHandler(bool? value)
    {
        Value = value;
        await ValueChanged.InvokeAsync(value);
    }

    public void ResetToDefaultValue()
    {
        ConfigureDefaultValue(Column.DefaultValue);
    }
}
