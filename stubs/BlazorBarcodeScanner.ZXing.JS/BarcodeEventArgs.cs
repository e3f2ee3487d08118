// Stand-in for BlazorBarcodeScanner.ZXing.JS's BarcodeReceivedEventArgs and ErrorReceivedEventArgs.
namespace BlazorBarcodeScanner.ZXing.JS;

public class BarcodeReceivedEventArgs
{
    public string BarcodeText { get; set; } = string.Empty;
}

public class ErrorReceivedEventArgs
{
    public string Message { get; set; } = string.Empty;
}
