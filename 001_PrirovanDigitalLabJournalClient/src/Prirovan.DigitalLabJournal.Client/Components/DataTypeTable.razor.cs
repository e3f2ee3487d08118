/*
 * Backs a selectable, searchable table of data types. Selection is matched by Id against the
 * SelectedDataType parameter, which sets the button text and the row highlight; choosing a row
 * updates it and raises SelectedDataTypeChanged so a two-way bound parent receives the choice.
 */
using Microsoft.AspNetCore.Components;
using MudBlazor;
using Prirovan.DigitalLabJournal.Application.DataTypes;

namespace Prirovan.DigitalLabJournal.Client.Components;

public partial class DataTypeTable
{
    private string? _searchTerm;

    [Parameter] public DataTypeResponse SelectedDataType { get; set; } = default!;
    [Parameter] public EventCallback<DataTypeResponse> SelectedDataTypeChanged { get; set; }

    [Parameter] public IReadOnlyList<DataTypeResponse> DataTypes { get; set; } = default!;

    private string GetSelectButtonText(DataTypeResponse dataType)
    {
        var isSelected = CheckIsSelected(dataType);

        return _localizer[isSelected ? "Selected" : "Select"];
    }

    /// <summary>
    /// Matching by Id counts a separate instance with the same Id as selected; a null selection
    /// selects nothing.
    /// </summary>
    private bool CheckIsSelected(DataTypeResponse dataType) =>
        SelectedDataType is not null && (SelectedDataType.Id == dataType.Id);

    private Task SelectDataType(DataTypeResponse dataType)
    {
        SelectedDataType = dataType;
        return InvokeAsync(() => SelectedDataTypeChanged.InvokeAsync(dataType));
    }

    private bool FilterDataTypes(DataTypeResponse dataType)
    {
        // A blank or whitespace-only search term shows every row.
        if (string.IsNullOrWhiteSpace(_searchTerm))
        {
            return true;
        }

        // A null Name or Unit gives null, which == true treats as no match; the term "kg" matches
        // the Unit "Kg".
        if (dataType.Name?.Contains(_searchTerm, StringComparison.OrdinalIgnoreCase) == true)
        {
            return true;
        }

        if (dataType.Unit?.Contains(_searchTerm, StringComparison.OrdinalIgnoreCase) == true)
        {
            return true;
        }

        return false;
    }

    private string HighlightSelectedDataType(DataTypeResponse dataType, int rowIndex)
    {
        var isSelected = CheckIsSelected(dataType);
        return isSelected ? "background-color: #00c85347" : string.Empty;
    }
}
