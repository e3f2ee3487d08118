// Stand-in for Telerik UI for Blazor's QRCodeBorder: the border its TelerikQRCode draws around the code.
using Microsoft.AspNetCore.Components;

namespace Telerik.Blazor.Components;

public class QRCodeBorder : ComponentBase
{
    [CascadingParameter] private TelerikQRCode? QRCode { get; set; }

    [Parameter] public string? Color { get; set; }
    [Parameter] public double? Width { get; set; }

    protected override void OnParametersSet()
    {
        if (QRCode is null || QRCode.Border == this) return;
        QRCode.Border = this;
        QRCode.Refresh();
    }
}
