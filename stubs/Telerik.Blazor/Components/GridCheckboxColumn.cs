// Stand-in for Telerik UI for Blazor's GridCheckboxColumn: a column of checkboxes that select rows of its TelerikGrid.
using Microsoft.AspNetCore.Components;

namespace Telerik.Blazor.Components;

public class GridCheckboxColumn : ComponentBase, IDisposable
{
    [CascadingParameter] private IGridOwner? Grid { get; set; }

    [Parameter] public bool CheckBoxOnlySelection { get; set; }
    [Parameter] public bool SelectAll { get; set; } = true;

    protected override void OnInitialized() => Grid?.Add(this);

    protected override void OnParametersSet() => Grid?.Refresh();

    public void Dispose() => Grid?.Remove(this);
}
