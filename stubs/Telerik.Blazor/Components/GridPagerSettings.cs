// Stand-in for Telerik UI for Blazor's GridPagerSettings: the pager its TelerikGrid shows.
using Microsoft.AspNetCore.Components;

namespace Telerik.Blazor.Components;

public class GridPagerSettings : ComponentBase, IDisposable
{
    [CascadingParameter] private IGridOwner? Grid { get; set; }

    [Parameter] public PagerInputType InputType { get; set; }
    [Parameter] public List<int?>? PageSizes { get; set; }
    [Parameter] public int ButtonCount { get; set; } = 10;
    /// <summary>
    /// Adaptive is never read by the grid, whereas Telerik's pager adapts to small screens with it.
    /// </summary>
    [Parameter] public bool Adaptive { get; set; }
    [Parameter] public PagerPosition Position { get; set; }

    protected override void OnInitialized() => Grid?.Add(this);

    protected override void OnParametersSet() => Grid?.Refresh();

    public void Dispose() => Grid?.Remove(this);
}
