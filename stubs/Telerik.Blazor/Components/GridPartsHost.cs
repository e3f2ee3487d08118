// Stand-in plumbing for Telerik UI for Blazor's grid: renders the GridSettings and GridColumns content only when the grid's own parameters were set, so columns can ask the grid to re-render without a loop.
using Microsoft.AspNetCore.Components;

namespace Telerik.Blazor.Components;

internal sealed class GridPartsHost : IComponent
{
    private RenderHandle _renderHandle;
    private int? _version;

    public void Attach(RenderHandle renderHandle) => _renderHandle = renderHandle;

    public Task SetParametersAsync(ParameterView parameters)
    {
        var version = parameters.GetValueOrDefault<int>("Version");
        if (version != _version)
        {
            _version = version;
            _renderHandle.Render(parameters.GetValueOrDefault<RenderFragment>("ChildContent") ?? (_ => { }));
        }
        return Task.CompletedTask;
    }
}
