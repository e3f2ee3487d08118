/*
 * Blazor picker that binds a data type's Guid id and lets the user search by name. The list of
 * data types is loaded once at initialization, and each parameter update maps the bound id back to
 * an entry in it. A selection pushes the new id to the parent, then to the edit context, then to
 * OnDataTypeChanged.
 */
using System.Linq.Expressions;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.Extensions.Localization;
using MudBlazor;
using Prirovan.DigitalLabJournal.Application.DataTypes;
using Prirovan.DigitalLabJournal.Client.Contracts.Managers;
using Prirovan.DigitalLabJournal.Client.Contracts.Services;
using Prirovan.DigitalLabJournal.Client.Helpers;
using Prirovan.DigitalLabJournal.Client.Infrastructure.DataTypes;
using Prirovan.DigitalLabJournal.Client.Services;

namespace Prirovan.DigitalLabJournal.Client.Components;

public partial class DataTypeInput : CancelableComponent
{
    [Inject] private IStringLocalizer<DataTypeInput> _localizer { get; set; } = null!;
    [Inject] private DataTypesManager _dataTypeManager { get; set; } = null!;

    [CascadingParameter] public EditContext? EditContext { get; set; }
    
    [Parameter] public bool Required { get; set; }

    [Parameter] public string? Label { get; set; }

    [Parameter] public Guid Value { get; set; }

    [Parameter] public bool ReadOnly { get; set; }

    [Parameter] public EventCallback<Guid> ValueChanged { get; set; }

    [Parameter] public Expression<Func<Guid>> ValueExpression { get; set; } = null!;

    [Parameter] public EventCallback<DataTypeResponse> OnDataTypeChanged { get; set; }

    private IReadOnlyList<DataTypeResponse> _dataTypes = [];
    private DataTypeResponse? _selectedDataType;
    private FieldIdentifier _field;

    protected override async Task OnInitializedAsync()
    {
        await base.OnInitializedAsync();
        
        // ValueExpression must be supplied, as @bind-Value does, so validation messages attach to
        // the parent's bound field.
        _field = FieldIdentifier.Create(ValueExpression);
        _dataTypes = await _dataTypeManager.GetAll(CancellationToken);
    }

    protected override void OnParametersSet()
    {
        base.OnParametersSet();

        // Guid.Empty means no selection; an id not in the loaded list also leaves the selection
        // null.
        if (Value != Guid.Empty)
        {
            _selectedDataType = _dataTypes.FirstOrDefault(dataType => dataType.Id == Value);
        }
        else
        {
            _selectedDataType = null;
        }
    }

    private async Task UpdateValue(DataTypeResponse? newDataType)
    {
        _selectedDataType = newDataType;
        // Clearing the selection binds Guid.Empty.
        Value = newDataType?.Id ?? Guid.Empty;

        await ValueChanged.InvokeAsync(Value);
        // The edit context is notified after ValueChanged so validation sees the parent's updated
        // value.
        EditContext?.NotifyFieldChanged(_field);

        // Not awaited, so UpdateValue returns without waiting for this handler.
        _ = InvokeAsync(() => OnDataTypeChanged.InvokeAsync(newDataType));
    }

    private Task<IEnumerable<DataTypeResponse>> Search(string searchTerm, CancellationToken token)
    {
        if (string.IsNullOrWhiteSpace(searchTerm))
        {
            return Task.FromResult<IEnumerable<DataTypeResponse>>(_dataTypes);
        }                                    
        
        // Matching ignores case and surrounding spaces, so " ph" finds "pH Value".
        return Task.FromResult<IEnumerable<DataTypeResponse>>(_dataTypes.Where(x => x.Name.Contains(searchTerm.Trim(), StringComparison.OrdinalIgnoreCase)));
    }
}
