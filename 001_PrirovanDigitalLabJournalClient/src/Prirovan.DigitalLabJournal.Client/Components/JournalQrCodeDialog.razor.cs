/*
 * Shows a journal's QR code in a MudBlazor dialog. The code encodes the absolute URL of that
 * journal's add-row page and sits beside the journal's name, its QM code, a print button and a
 * link for testing the URL by hand. Callers open the dialog with a static Create overload, which
 * packs the journal into typed dialog parameters and passes them to IDialogService. Blazor then
 * sets the Journal parameter, OnInitializedAsync computes the URL once, and the render-tree
 * methods read it from a shared field. The markup is built in code rather than in Razor.
 */
using FluentValidation;
using FluentValidation.Results;
using Flurl;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using Microsoft.JSInterop;
using MudBlazor;
using System.Linq.Expressions;
using Prirovan.DigitalLabJournal.Application.Exceptions;
using Prirovan.DigitalLabJournal.Application.Groups;
using Prirovan.DigitalLabJournal.Application.Journals;
using Prirovan.DigitalLabJournal.Client.Contracts.Managers;
using Prirovan.DigitalLabJournal.Client.Contracts.Providers;
using Prirovan.DigitalLabJournal.Client.Contracts.Services;
using Prirovan.DigitalLabJournal.Client.Extensions;
using Prirovan.DigitalLabJournal.Client.Helpers;
using Prirovan.DigitalLabJournal.Client.Infrastructure.Extensions;
using Prirovan.DigitalLabJournal.Client.Layouts;
using Prirovan.DigitalLabJournal.Client.Services;
using Url = Flurl.Url;

namespace Prirovan.DigitalLabJournal.Client.Components;

/// <summary>
/// Gets its parameters from the dialog service and renders through BuildRenderTree, which splits
/// the layout into separate RenderFragment methods.
/// </summary>
public class JournalQrCodeDialog : CancelableComponent
{
    #region Injection

    [Inject] IJSRuntime _jsRuntime { get; set; } = default!;
    [Inject] IUrlProvider _urlProvider { get; set; } = default!;
    [Inject] IStringLocalizer<JournalQrCodeDialog> _localizer { get; set; } = default!;
    [Inject] NavigationHistory _navigationHistory { get; set; } = default!;
    [Inject] NavigationManager _navigationManager { get; set; } = default!;
    [Inject] ISnackbar _snackbar { get; set; } = default!;
    [Inject] IDialogService _dialogService { get; set; } = default!;
    [Inject] IBreadcrumbService _breadcrumbService { get; set; } = default!;
    [Inject] ClientNavigationUrls _clientUrls { get; set; } = default!;
    [Inject] IAppStateManager _appStateManager { get; set; } = default!;

    #endregion

    #region Properties

    /// <summary>
    /// Assigned only in OnInitializedAsync, and only when Journal is set; otherwise it stays null,
    /// which is why every reader uses ?.ToString().
    /// </summary>
    private Url _absoluteQrCodeUrl;

    #endregion

    #region Parameters

    /// <summary>
    /// Cascaded from the dialog host that ShowAsync creates.
    /// </summary>
    [CascadingParameter]
    MudDialogInstance MudDialog { get; set; } = default!;

    /// <summary>
    /// Filled from the DialogParameters built in GetDialogParameter, which key it by this
    /// property's name.
    /// </summary>
    [Parameter]
    public JournalResponse? Journal { get; set; }

    #endregion

    #region Life Cycle

    protected override async Task OnInitializedAsync()
    {
        // Runs the base class initialization before the URL is computed.
        await base.OnInitializedAsync();

        if(Journal is not null)
        {
            // Builds the add-row page path from the journal ID, then makes it absolute with the
            // URL provider and the tenant name read from the current address. The QR code needs a
            // full URL because it is opened outside the running app.
            _absoluteQrCodeUrl = _clientUrls.AddRowPage(Journal.Id).AsAbsolute(_urlProvider, _navigationManager.GetTenantName());
        }
    }

    #endregion

    #region Rendering

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Each builder uses fixed literal sequence numbers so Blazor's diff can match frames
        // across renders; every nested RenderFragment starts again from 0.
        builder.OpenElement(0, "div");
        builder.OpenComponent<MudBlazor.MudDialog>(1);
        builder.AddComponentParameter(2, nameof(MudBlazor.MudDialog.DefaultFocus), DefaultFocus.Element);
        builder.AddComponentParameter(3, nameof(MudBlazor.MudDialog.Class), "print-container");
        // The cast turns the method group into the RenderFragment delegate that the DialogContent
        // parameter expects.
        builder.AddComponentParameter(4, nameof(MudBlazor.MudDialog.DialogContent), (RenderFragment)BuildDialogContent);
        builder.CloseComponent();
        builder.CloseElement();
    }

    private void BuildDialogContent(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "py-4");

        builder.OpenComponent<MudPaper>(2);
        builder.AddComponentParameter(3, nameof(MudPaper.Elevation), 0);
        builder.AddComponentParameter(4, nameof(MudPaper.Class), "d-flex flex-column align-center justify-center pa-3 gap-2");
        builder.AddComponentParameter(5, nameof(MudPaper.ChildContent), (RenderFragment)BuildQrCodeContent);
        builder.CloseComponent();

        // This second paper carries the print-none class, as the print button does, which keeps
        // the link-testing controls apart from the printed code.
        builder.OpenComponent<MudPaper>(6);
        builder.AddComponentParameter(7, nameof(MudPaper.Class), "d-flex flex-column align-center justify-center print-none pa-3 mt-3 gap-2");
        builder.AddComponentParameter(8, nameof(MudPaper.ChildContent), (RenderFragment)BuildLinkContent);
        builder.CloseComponent();

        builder.CloseElement();
    }

    private void BuildQrCodeContent(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "d-flex flex-column align-center justify-center gap-2");

        builder.OpenComponent<Telerik.Blazor.Components.TelerikQRCode>(2);
        builder.AddComponentParameter(3, nameof(Telerik.Blazor.Components.TelerikQRCode.RenderAs), Telerik.Blazor.RenderingMode.SVG);
        builder.AddComponentParameter(4, nameof(Telerik.Blazor.Components.TelerikQRCode.Background), "transparent");
        // The encoded value is the absolute URL string; it is null when no journal was passed.
        builder.AddComponentParameter(5, nameof(Telerik.Blazor.Components.TelerikQRCode.Value), _absoluteQrCodeUrl?.ToString());
        builder.AddComponentParameter(6, nameof(Telerik.Blazor.Components.TelerikQRCode.Size), "250");
        builder.AddComponentParameter(7, nameof(Telerik.Blazor.Components.TelerikQRCode.Padding), 20d);
        // Nests a QRCodeBorder as child content, drawing a black border 3 units wide around the
        // code.
        builder.AddComponentParameter(8, nameof(Telerik.Blazor.Components.TelerikQRCode.ChildContent), (RenderFragment)(border =>
        {
            border.OpenComponent<Telerik.Blazor.Components.QRCodeBorder>(0);
            border.AddComponentParameter(1, nameof(Telerik.Blazor.Components.QRCodeBorder.Color), "#000");
            border.AddComponentParameter(2, nameof(Telerik.Blazor.Components.QRCodeBorder.Width), 3d);
            border.CloseComponent();
        }));
        builder.CloseComponent();

        builder.OpenComponent<MudText>(9);
        // The lambda reads Journal at render time, so it shows whatever journal the parameter
        // holds when the fragment runs.
        builder.AddComponentParameter(10, nameof(MudText.ChildContent), (RenderFragment)(text => text.AddContent(0, Journal!.Name)));
        builder.CloseComponent();

        builder.OpenComponent<MudText>(11);
        builder.AddComponentParameter(12, nameof(MudText.ChildContent), (RenderFragment)(text => text.AddContent(0, Journal!.QMCode)));
        builder.CloseComponent();

        builder.CloseElement();

        builder.OpenComponent<MudButton>(13);
        builder.AddComponentParameter(14, nameof(MudButton.Variant), Variant.Outlined);
        builder.AddComponentParameter(15, nameof(MudButton.Color), Color.Default);
        builder.AddComponentParameter(16, nameof(MudButton.Size), Size.Small);
        builder.AddComponentParameter(17, nameof(MudButton.Class), "print-none");
        // Creating the callback with this as receiver makes Blazor re-render the component after
        // PrintHandler finishes.
        builder.AddComponentParameter(18, nameof(MudButton.OnClick), EventCallback.Factory.Create<MouseEventArgs>(this, PrintHandler));
        builder.AddComponentParameter(19, nameof(MudButton.ChildContent), (RenderFragment)(button =>
        {
            button.OpenComponent<MudIcon>(0);
            button.AddComponentParameter(1, nameof(MudIcon.Icon), DrasalixIcons.Print);
            button.CloseComponent();

            button.OpenComponent<MudText>(2);
            // IStringLocalizer returns the key itself when no resource matches, so the English key
            // doubles as fallback text.
            button.AddComponentParameter(3, nameof(MudText.ChildContent), (RenderFragment)(text => text.AddContent(0, _localizer["Print"].Value)));
            button.CloseComponent();
        }));
        builder.CloseComponent();
    }

    private void BuildLinkContent(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudText>(0);
        builder.AddComponentParameter(1, nameof(MudText.ChildContent), (RenderFragment)(text => text.AddContent(0, _localizer["Test the link manually: "].Value)));
        builder.CloseComponent();

        builder.OpenComponent<MudButton>(2);
        builder.AddComponentParameter(3, nameof(MudButton.Variant), Variant.Outlined);
        builder.AddComponentParameter(4, nameof(MudButton.Color), Color.Default);
        // Setting Href makes MudButton render a link to the same URL the QR code encodes, so it
        // can be checked by hand.
        builder.AddComponentParameter(5, nameof(MudButton.Href), _absoluteQrCodeUrl?.ToString());
        builder.AddComponentParameter(6, nameof(MudButton.ChildContent), (RenderFragment)(button =>
        {
            button.OpenComponent<MudText>(0);
            // The button's label is the URL text itself.
            button.AddComponentParameter(1, nameof(MudText.ChildContent), (RenderFragment)(text => text.AddContent(0, _absoluteQrCodeUrl?.ToString())));
            button.CloseComponent();
        }));
        builder.CloseComponent();
    }

    #endregion

    #region Handler

    private async Task PrintHandler()
    {
       // Calls a JavaScript function named printPage, which the host page must define; if it is
       // missing, JS interop throws a JSException.
       await _jsRuntime.InvokeVoidAsync("printPage");
    }

    #endregion

    #region Static Functions

    /// <summary>
    /// Convenience overload that takes the default options from the GetDefaultDialogOption
    /// extension and delegates to the overload below.
    /// </summary>
    public static async Task Create(IDialogService dialogService, JournalResponse? journal)
    {
        var options = dialogService.GetDefaultDialogOption();

        await Create(dialogService, journal, options);
    }

    public static async Task Create(IDialogService dialogService, JournalResponse? journal, DialogOptions options)
    {
        var parameters = GetDialogParameter(journal);

        // Opens the dialog with an empty title. ShowAsync completes once the dialog is shown, not
        // when it closes, and the returned reference is not kept.
        await dialogService.ShowAsync<JournalQrCodeDialog>(string.Empty, parameters, options);
    }

    private static DialogParameters<JournalQrCodeDialog> GetDialogParameter(JournalResponse? journal)
    {
        // The typed collection maps the expression x => x.Journal to the parameter name, so the
        // key stays correct if the property is renamed.
        var parameters = new DialogParameters<JournalQrCodeDialog>
        {
            { x => x.Journal, journal }
        };
        return parameters;
    }

    #endregion
}
