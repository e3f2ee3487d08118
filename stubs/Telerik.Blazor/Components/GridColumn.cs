// Stand-in for Telerik UI for Blazor's GridColumn: describes one column that its TelerikGrid renders.
using Microsoft.AspNetCore.Components;

namespace Telerik.Blazor.Components;

public class GridColumn : ComponentBase, IDisposable
{
    [CascadingParameter] private IGridOwner? Grid { get; set; }

    [Parameter] public string? Field { get; set; }
    [Parameter] public string? Title { get; set; }
    [Parameter] public string? Width { get; set; }
    [Parameter] public string? Id { get; set; }
    [Parameter] public bool Filterable { get; set; } = true;
    [Parameter] public bool Groupable { get; set; } = true;
    [Parameter] public ColumnTextAlign? TextAlign { get; set; }
    [Parameter] public string? DisplayFormat { get; set; }
    [Parameter] public Type? FieldType { get; set; }
    [Parameter] public RenderFragment? HeaderTemplate { get; set; }
    [Parameter] public RenderFragment<object>? Template { get; set; }

    protected override void OnInitialized() => Grid?.Add(this);

    protected override void OnParametersSet() => Grid?.Refresh();

    public void Dispose() => Grid?.Remove(this);
}
