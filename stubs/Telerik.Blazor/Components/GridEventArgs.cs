// Stand-in for Telerik UI for Blazor's GridReadEventArgs and GridRowRenderEventArgs: what TelerikGrid hands to OnRead and OnRowRender.
using System.Collections;
using Telerik.DataSource;

namespace Telerik.Blazor.Components;

public class GridReadEventArgs
{
    public DataSourceRequest Request { get; set; } = new();
    public IEnumerable? Data { get; set; }
    public int Total { get; set; }
}

public class GridRowRenderEventArgs
{
    public object? Item { get; set; }
    public string? Class { get; set; }
}
