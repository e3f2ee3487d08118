// Stand-in for Telerik UI for Blazor's TelerikMediaQuery: raises OnChange from the browser's matchMedia (wwwroot/telerik-media-query.js).
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;

namespace Telerik.Blazor.Components;

public class TelerikMediaQuery : ComponentBase, IAsyncDisposable
{
    private readonly string _id = Guid.NewGuid().ToString("N");
    private DotNetObjectReference<TelerikMediaQuery>? _reference;

    [Inject] private IJSRuntime JSRuntime { get; set; } = null!;

    [Parameter] public string Media { get; set; } = string.Empty;
    [Parameter] public EventCallback<bool> OnChange { get; set; }

    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        if (!firstRender) return;
        _reference = DotNetObjectReference.Create(this);
        await Changed(await JSRuntime.InvokeAsync<bool>("telerikMediaQuery.observe", _id, Media, _reference));
    }

    [JSInvokable]
    public Task Changed(bool matches) => OnChange.InvokeAsync(matches);

    public async ValueTask DisposeAsync()
    {
        if (_reference is null) return;
        try
        {
            await JSRuntime.InvokeVoidAsync("telerikMediaQuery.dispose", _id);
        }
        catch (JSDisconnectedException)
        {
        }
        _reference.Dispose();
    }
}
