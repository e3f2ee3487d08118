// Stand-in for BlazorBarcodeScanner.ZXing.JS's BarcodeReader: no camera, a text field whose submitted text is the scanned code.
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace BlazorBarcodeScanner.ZXing.JS;

public class BarcodeReader : ComponentBase
{
    private string _text = string.Empty;
    private bool _decoding;

    [Parameter] public string? Title { get; set; }
    [Parameter] public bool StartCameraAutomatically { get; set; }
    /// <summary>
    /// ShowStart, ShowReset, ShowStop, ShowResult, ShowToggleTorch, ShowVideoDeviceList and the
    /// device texts are never read in this stub, so none of the library's buttons, result line or
    /// camera list appear.
    /// </summary>
    [Parameter] public bool ShowStart { get; set; }
    [Parameter] public bool ShowReset { get; set; }
    [Parameter] public bool ShowStop { get; set; }
    [Parameter] public bool ShowResult { get; set; }
    [Parameter] public bool ShowToggleTorch { get; set; }
    [Parameter] public bool ShowVideoDeviceList { get; set; }
    [Parameter] public string? LabelVideoDeviceListText { get; set; }
    [Parameter] public string? TextWithoutDevices { get; set; }
    [Parameter] public bool FullWidthVideo { get; set; }
    [Parameter] public EventCallback<ErrorReceivedEventArgs> OnErrorReceived { get; set; }
    [Parameter] public EventCallback<BarcodeReceivedEventArgs> OnBarcodeReceived { get; set; }

    protected override void OnInitialized() => _decoding = StartCameraAutomatically;

    /// <summary>
    /// In this stub the call only enables the text field and button, whereas the library's
    /// BarcodeReader starts camera decoding in the browser.
    /// </summary>
    public Task StartDecoding()
    {
        _decoding = true;
        StateHasChanged();
        return Task.CompletedTask;
    }

    public Task StopDecoding()
    {
        _decoding = false;
        StateHasChanged();
        return Task.CompletedTask;
    }

    private Task SubmitAsync()
    {
        if (string.IsNullOrWhiteSpace(_text))
            return OnErrorReceived.InvokeAsync(new ErrorReceivedEventArgs { Message = "No barcode text entered." });
        var text = _text.Trim();
        _text = string.Empty;
        return OnBarcodeReceived.InvokeAsync(new BarcodeReceivedEventArgs { BarcodeText = text });
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "form");
        builder.AddAttribute(1, "class", "barcode-reader");
        builder.AddAttribute(2, "style", FullWidthVideo ? "display:flex;gap:8px;width:100%" : "display:flex;gap:8px");
        builder.AddAttribute(3, "onsubmit", EventCallback.Factory.Create(this, SubmitAsync));
        builder.AddEventPreventDefaultAttribute(4, "onsubmit", true);
        if (!string.IsNullOrEmpty(Title))
        {
            builder.OpenElement(5, "label");
            builder.AddContent(6, Title);
            builder.CloseElement();
        }
        builder.OpenElement(7, "input");
        builder.AddAttribute(8, "type", "text");
        builder.AddAttribute(9, "style", "flex-grow:1");
        builder.AddAttribute(10, "placeholder", "Barcode text");
        builder.AddAttribute(11, "disabled", !_decoding);
        builder.AddAttribute(12, "value", _text);
        builder.AddAttribute(13, "oninput", EventCallback.Factory.Create<ChangeEventArgs>(this, e => _text = e.Value?.ToString() ?? string.Empty));
        builder.CloseElement();
        builder.OpenElement(14, "button");
        builder.AddAttribute(15, "type", "submit");
        builder.AddAttribute(16, "disabled", !_decoding);
        builder.AddContent(17, "Scan");
        builder.CloseElement();
        builder.CloseElement();
    }
}
