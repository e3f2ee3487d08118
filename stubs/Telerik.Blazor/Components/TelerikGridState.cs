// Stand-in for Telerik UI for Blazor's GridState<T> and GridColumnState: the column order of a TelerikGrid (named apart from MudBlazor's GridState<T>).
using Microsoft.AspNetCore.Components;

namespace Telerik.Blazor.Components;

public class TelerikGridState<TItem>
{
    public ICollection<GridColumnState> ColumnStates { get; set; } = new List<GridColumnState>();
}

public class GridColumnState
{
    public string? Id { get; set; }
    public int Index { get; set; }
    internal IComponent? Column { get; set; }
}
