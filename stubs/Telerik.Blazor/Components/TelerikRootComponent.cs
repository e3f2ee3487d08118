// Stand-in for Telerik UI for Blazor's TelerikRootComponent: a plain container for the Telerik components.
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Telerik.Blazor.Components;

public class TelerikRootComponent : ComponentBase
{
    [Parameter] public RenderFragment? ChildContent { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "telerik-blazor");
        builder.AddContent(2, ChildContent);
        builder.CloseElement();
    }
}
