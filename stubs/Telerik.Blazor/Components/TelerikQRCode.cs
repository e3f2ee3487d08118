// Stand-in for Telerik UI for Blazor's TelerikQRCode: draws Value as an SVG QR code made by QRCoder.
using System.Globalization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using QRCoder;

namespace Telerik.Blazor.Components;

public class TelerikQRCode : ComponentBase
{
    /// <summary>
    /// RenderAs is ignored here, and the code is always drawn as SVG markup, unlike Telerik, which
    /// draws a canvas when RenderAs is set to Canvas.
    /// </summary>
    [Parameter] public RenderingMode RenderAs { get; set; }
    [Parameter] public string? Background { get; set; }
    [Parameter] public string? Value { get; set; }
    [Parameter] public string? Size { get; set; }
    [Parameter] public double? Padding { get; set; }
    [Parameter] public RenderFragment? ChildContent { get; set; }

    internal QRCodeBorder? Border { get; set; }

    internal void Refresh() => StateHasChanged();

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<CascadingValue<TelerikQRCode>>(0);
        builder.AddComponentParameter(1, "Value", this);
        builder.AddComponentParameter(2, "IsFixed", true);
        builder.AddComponentParameter(3, "ChildContent", ChildContent);
        builder.CloseComponent();

        builder.OpenElement(4, "div");
        builder.AddAttribute(5, "class", "k-qrcode");
        builder.AddAttribute(6, "style", string.Create(CultureInfo.InvariantCulture,
            $"box-sizing:border-box;width:{Css(Size)};height:{Css(Size)};padding:{Padding ?? 0}px;background:{Background ?? "#fff"};border:{Border?.Width ?? 0}px solid {Border?.Color ?? "#000"}"));
        if (!string.IsNullOrEmpty(Value))
        {
            using var data = new QRCodeGenerator().CreateQrCode(Value, QRCodeGenerator.ECCLevel.M);
            var svg = new SvgQRCode(data).GetGraphic(1, "#000", Background ?? "#fff", false, SvgQRCode.SizingMode.ViewBoxAttribute);
            builder.AddMarkupContent(7, svg.Replace("<svg ", "<svg width=\"100%\" height=\"100%\" "));
        }
        builder.CloseElement();
    }

    private static string Css(string? size) =>
        double.TryParse(size, NumberStyles.Float, CultureInfo.InvariantCulture, out _) ? size + "px" : size ?? "200px";
}
