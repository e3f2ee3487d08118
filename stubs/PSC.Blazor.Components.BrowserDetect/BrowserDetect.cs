// Stand-in for PSC.Blazor.Components.BrowserDetect's BrowserDetect: after the first render reads the browser's details (wwwroot/browser-detect.js) and raises BrowserInfoChanged.
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;

namespace PSC.Blazor.Components.BrowserDetect;

public class BrowserDetect : ComponentBase
{
    [Inject] private IJSRuntime JSRuntime { get; set; } = null!;

    [Parameter] public EventCallback<BrowserInfo> BrowserInfoChanged { get; set; }

    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        if (firstRender)
            await BrowserInfoChanged.InvokeAsync(await JSRuntime.InvokeAsync<BrowserInfo>("browserDetect.getBrowserInfo"));
    }
}
