using Microsoft.JSInterop;
using QRCoder;

namespace Prirovan.DigitalLabJournal.Client.Helpers;

/// <summary>Draws the QR code that wwwroot/js/app.js generateQrCode puts into the page.</summary>
public static class QrCodeInterop
{
    [JSInvokable]
    public static string GenerateQrCodeSvg(string text)
    {
        using var data = new QRCodeGenerator().CreateQrCode(text, QRCodeGenerator.ECCLevel.M);
        return new SvgQRCode(data).GetGraphic(4);
    }
}
