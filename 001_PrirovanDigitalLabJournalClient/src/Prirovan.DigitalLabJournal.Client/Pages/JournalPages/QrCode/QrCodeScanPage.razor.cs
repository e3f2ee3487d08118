/*
 * Shows a camera barcode scanner and, when a scanned code is an absolute URL for this app's host
 * and contains a journal path, navigates to the add-row page for that journal. Each scan flows
 * from the reader component's callback through HandleOnScanResult, then TryParseCode and
 * IsValidCode, which compare the URL's host with the tenant-aware host from GetBaseUrl. The
 * handlers share two fields: _error, filled through SetError on any failure, and _lastBarcode.
 * Render reads both fields and shows each as an alert when it is non-empty.
 */
using BlazorBarcodeScanner.ZXing.JS;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using MudBlazor;
using System.Text.RegularExpressions;
using Prirovan.DigitalLabJournal.Client.Contracts.Managers;
using Prirovan.DigitalLabJournal.Client.Contracts.Providers;
using Prirovan.DigitalLabJournal.Client.Contracts.Services;
using Prirovan.DigitalLabJournal.Client.Helpers;
using Prirovan.DigitalLabJournal.Client.Infrastructure.Extensions;
using Prirovan.DigitalLabJournal.Client.Services;

namespace Prirovan.DigitalLabJournal.Client.Pages.JournalPages.QrCode;

[Route("/scan")]
public class QrCodeScanPage : ComponentBase
{
    #region Fields

    /// <summary>
    /// Assigned by the component reference capture in BuildRenderTree, so it stays null until the
    /// reader first renders; the Start and Stop buttons read it only when clicked.
    /// </summary>
    private BarcodeReader _reader;
    /// <summary>
    /// Any non-empty value renders the red alert; Reset clears it at the start of every scan, so a
    /// stale message does not outlive a later scan.
    /// </summary>
    private string _error = string.Empty;
    /// <summary>
    /// Holds the raw text of the latest scan, shown even when that text fails validation, so the
    /// user can see what was read.
    /// </summary>
    private string _lastBarcode = string.Empty;

    #endregion Fields

    #region Injections

    [Inject]
    private IUrlProvider _urlProvider { get; set; } = default!;

    [Inject]
    private IStringLocalizer<QrCodeScanPage> _localizer { get; set; }

    [Inject]
    private NavigationHistory _navigationHistory { get; set; }

    [Inject]
    private NavigationManager _navigationManager { get; set; }

    [Inject]
    private ISnackbar _snackbar { get; set; }

    [Inject]
    private IDialogService _dialogService { get; set; }

    [Inject]
    private IBreadcrumbService _breadcrumbService { get; set; }

    [Inject]
    private ClientNavigationUrls _clientUrls { get; set; }

    [Inject]
    private IAppStateManager _appStateManager { get; set; }

    #endregion Injections

    /// <summary>
    /// Sequence numbers are fixed literals for each position, so skipping either alert does not
    /// shift the numbers the diff uses for later elements. Each callback is created with this
    /// component as receiver, so Blazor re-renders it after every handler and changes to _error or
    /// _lastBarcode become visible.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        if (!string.IsNullOrEmpty(_error))
        {
            builder.OpenComponent<MudAlert>(0);
            builder.AddAttribute(1, "Severity", Severity.Error);
            builder.AddAttribute(2, "Dense", true);
            builder.AddAttribute(3, "Variant", Variant.Filled);
            builder.AddAttribute(4, "Class", "my-2");
            builder.AddAttribute(5, "ChildContent", (RenderFragment)(alertContent =>
                alertContent.AddContent(6, _error)));
            builder.CloseComponent();
        }

        if (!string.IsNullOrEmpty(_lastBarcode))
        {
            builder.OpenComponent<MudAlert>(7);
            builder.AddAttribute(8, "Severity", Severity.Info);
            builder.AddAttribute(9, "Dense", true);
            builder.AddAttribute(10, "Variant", Variant.Outlined);
            builder.AddAttribute(11, "Class", "my-2");
            builder.AddAttribute(12, "ChildContent", (RenderFragment)(alertContent =>
            {
                alertContent.AddContent(13, _localizer["Result of last scan:"].Value);
                alertContent.OpenElement(14, "pre");
                alertContent.AddContent(15, _lastBarcode);
                alertContent.CloseElement();
            }));
            builder.CloseComponent();
        }

        builder.OpenElement(16, "div");
        builder.AddAttribute(17, "class", "d-flex justify-space-around flex-grow-1");
        builder.OpenElement(18, "div");

        builder.OpenComponent<MudButton>(19);
        // The lambda reads _reader when the button is clicked, not when the tree is built, which
        // lets it use the reference captured further down.
        builder.AddAttribute(20, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => _reader.StartDecoding()));
        builder.AddAttribute(21, "Variant", Variant.Filled);
        builder.AddAttribute(22, "Color", Color.Success);
        builder.AddAttribute(23, "Size", Size.Small);
        builder.AddAttribute(24, "ChildContent", (RenderFragment)(buttonContent =>
        {
            buttonContent.OpenComponent<MudText>(25);
            buttonContent.AddAttribute(26, "Typo", Typo.body2);
            buttonContent.AddAttribute(27, "ChildContent", (RenderFragment)(textContent =>
                textContent.AddContent(28, _localizer["Start Camera"].Value)));
            buttonContent.CloseComponent();
        }));
        builder.CloseComponent();

        builder.OpenComponent<MudButton>(29);
        builder.AddAttribute(30, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => _reader.StopDecoding()));
        builder.AddAttribute(31, "Variant", Variant.Outlined);
        builder.AddAttribute(32, "Color", Color.Error);
        builder.AddAttribute(33, "Size", Size.Small);
        builder.AddAttribute(34, "ChildContent", (RenderFragment)(buttonContent =>
        {
            buttonContent.OpenComponent<MudText>(35);
            buttonContent.AddAttribute(36, "Typo", Typo.body2);
            buttonContent.AddAttribute(37, "ChildContent", (RenderFragment)(textContent =>
                textContent.AddContent(38, _localizer["Stop Camera"].Value)));
            buttonContent.CloseComponent();
        }));
        builder.CloseComponent();

        builder.CloseElement();
        builder.CloseElement();

        builder.OpenElement(39, "div");
        builder.AddAttribute(40, "class", "d-flex justify-center my-4");
        builder.OpenComponent<BarcodeReader>(41);
        builder.AddAttribute(42, "Title", "");
        // The camera starts without a click and the reader's own buttons are hidden, so the two
        // buttons above are the only start and stop controls.
        builder.AddAttribute(43, "StartCameraAutomatically", true);
        builder.AddAttribute(44, "ShowStart", false);
        builder.AddAttribute(45, "ShowReset", false);
        builder.AddAttribute(46, "ShowStop", false);
        builder.AddAttribute(47, "ShowResult", false);
        builder.AddAttribute(48, "ShowToggleTorch", false);
        builder.AddAttribute(49, "ShowVideoDeviceList", true);
        builder.AddAttribute(50, "LabelVideoDeviceListText", _localizer["Choose camera"].Value);
        builder.AddAttribute(51, "TextWithoutDevices", _localizer["Searching for inputs..."].Value);
        builder.AddAttribute(52, "FullWidthVideo", true);
        builder.AddAttribute(53, "OnErrorReceived", EventCallback.Factory.Create<ErrorReceivedEventArgs>(this, args => HandleOnError(args)));
        builder.AddAttribute(54, "OnBarcodeReceived", EventCallback.Factory.Create<BarcodeReceivedEventArgs>(this, HandleOnScanResult));
        builder.AddComponentReferenceCapture(55, reader => _reader = (BarcodeReader)reader);
        builder.CloseComponent();
        builder.CloseElement();
    }

    private void Reset()
    {
        _error = string.Empty;
        _lastBarcode = string.Empty;
    }

    /// <summary>
    /// The overlay is switched on for the handler's work and switched off again in finally,
    /// including when navigation or parsing throws; any exception's message becomes the shown error
    /// instead of escaping the callback.
    /// </summary>
    private void HandleOnScanResult(BarcodeReceivedEventArgs args)
    {
        _appStateManager.OverlayVisible = true;
        try
        {
            // Clears the previous error and barcode before the new text is stored, so only this
            // scan's outcome is shown.
            Reset();
            _lastBarcode = args.BarcodeText;
            if (TryParseCode(_lastBarcode, out var journalRowId))
            {
                // Navigation happens only after both the host check and the journal-ID extraction
                // succeed; on failure the page stays put and the error alert explains why.
                _navigationManager.NavigateTo(_clientUrls.AddRowPage(journalRowId));
            }
        }
        catch (Exception err)
        {
            SetError(err.Message);
        }
        finally
        {
            _appStateManager.OverlayVisible = false;
        }
    }

    /// <summary>
    /// The host check runs first, so a URL from another host fails with that message and never
    /// reaches the regex.
    /// </summary>
    private bool TryParseCode(string barcode, out Guid guid)
    {
        if (!IsValidCode(barcode))
        {
            guid = Guid.Empty;
            return false;
        }

        var match = Regex.Match(barcode, @"journals/([0-9a-fA-F-]+)/");
        if (match.Success)
        {
            // The pattern also accepts text such as "abc-" that is not a GUID; Guid.Parse then
            // throws, and HandleOnScanResult catches the exception and shows its message.
            guid = Guid.Parse(match.Groups[1].Value);
            return true;
        }

        SetError(_localizer["Could not extract Journal-ID from URL '{0}'", barcode]);
        guid = Guid.Empty;
        return false;
    }

    /// <summary>
    /// With tenant "t1" and domain "host.test", the expected value is "t1.host.test"; a scanned
    /// host "t1.host.test" passes, because the comparison asks whether the expected value starts
    /// with the scanned host, ignoring case.
    /// </summary>
    private bool IsValidCode(string barcode)
    {
        // Check if the barcode is a valid URL
        if (!Uri.TryCreate(barcode, UriKind.Absolute, out var fromScanResultUri))
        {
            SetError(_localizer["Barcode can not be parsed into a URI"]);
            return false;
        }

        // Get the base URL
        var expectedBaseUrl = GetBaseUrl();

        // Check if the URL starts with the expected base URL
        if (!expectedBaseUrl.StartsWith(fromScanResultUri.Host, StringComparison.OrdinalIgnoreCase))
        {
            SetError(_localizer["Expected Barcode-URL '{0}' to start with '{1}'", expectedBaseUrl, fromScanResultUri.Host]);
            return false;
        }

        return true;
    }

    /// <summary>
    /// Domain "host.test" with tenant "t1" gives "t1.host.test". A domain containing "localhost",
    /// or an empty tenant name, leaves the domain unchanged.
    /// </summary>
    private string GetBaseUrl()
    {
        var baseUrl = _urlProvider.Domain;

        // If it's not a localhost, add the tenant name to the URL
        if (!string.IsNullOrEmpty(_navigationManager.GetTenantName()) && !baseUrl.Contains("localhost", StringComparison.OrdinalIgnoreCase))
        {
            baseUrl = $"{_navigationManager.GetTenantName()}.{baseUrl}";
        }

        return baseUrl;
    }

    /// <summary>
    /// Only stores the message; the re-render that shows it comes from the event callback that led
    /// here.
    /// </summary>
    private void SetError(string error)
    {
        _error = error;
    }

    private void HandleOnError(ErrorReceivedEventArgs args)
    {
        SetError(args.Message);
    }
}
