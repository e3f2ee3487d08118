/*
 * Shows a dialog with a report's title, file name, content type, search criteria and status in
 * read-only fields, plus buttons to download the report file and to close the dialog. Callers open
 * it through the static Create overloads, which pass the report as the ReportForEdit parameter to
 * the dialog service. BuildRenderTree puts the output of BuildDialogContent and BuildDialogActions
 * into the dialog's two slots. The download goes through a JavaScript function, and Close ends the
 * dialog through the cascaded dialog instance.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using Microsoft.JSInterop;
using MudBlazor;
using Prirovan.DigitalLabJournal.Client.Contracts.Managers;
using Prirovan.DigitalLabJournal.Client.Contracts.Services;
using Prirovan.DigitalLabJournal.Client.Enums;
using Prirovan.DigitalLabJournal.Client.Extensions;
using Prirovan.DigitalLabJournal.Client.Features.Reports.GetReportForEdit;
using Prirovan.DigitalLabJournal.Client.Helpers;
using Prirovan.DigitalLabJournal.Client.Services;

namespace Prirovan.DigitalLabJournal.Client.Pages.Reporting;

public class ViewReportDialog : ComponentBase
{
    /// <summary>
    /// Inline SVG markup used as the download button's start icon.
    /// </summary>
    private const string DownloadIcon = "<g><rect fill=\"none\" height=\"24\" width=\"24\"/></g><g><path d=\"M5,20h14v-2H5V20z M19,9h-4V3H9v6H5l7,7L19,9z\"/></g>";

    #region Injections

    [Inject]
    private IJSRuntime _jsRuntime { get; set; }

    [Inject]
    private IStringLocalizer<ViewReportDialog> _localizer { get; set; }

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
    #region Parameters

    /// <summary>
    /// Defaults to an empty response, so rendering before a parameter is supplied does not
    /// dereference null.
    /// </summary>
    [Parameter] public GetReportForEditResponse ReportForEdit { get; set; } = new();

    /// <summary>
    /// Supplied by the dialog host as a cascading value; Close depends on it, so the component only
    /// works when shown as a dialog.
    /// </summary>
    [CascadingParameter] private MudDialogInstance MudDialog { get; set; }

    #endregion Parameters

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudBlazor.MudDialog>(0);
        // Method groups cast to RenderFragment let each slot build its own subtree with its own
        // sequence numbers starting at zero.
        builder.AddAttribute(1, "DialogContent", (RenderFragment)BuildDialogContent);
        builder.AddAttribute(2, "DialogActions", (RenderFragment)BuildDialogActions);
        builder.CloseComponent();
    }

    private void BuildDialogContent(RenderTreeBuilder content)
    {
        // These callbacks write edits back into ReportForEdit; the fields are read-only, so they
        // only matter if the field itself raises ValueChanged.
        AddReadOnlyTextField(content, 0, _localizer["Title"].Value, ReportForEdit.Title,
            EventCallback.Factory.Create<string>(this, value => ReportForEdit.Title = value));
        AddReadOnlyTextField(content, 1, _localizer["File Name"].Value, ReportForEdit.FileName,
            EventCallback.Factory.Create<string>(this, value => ReportForEdit.FileName = value));
        AddReadOnlyTextField(content, 2, _localizer["Content Type"].Value, ReportForEdit.ContentType,
            EventCallback.Factory.Create<string>(this, value => ReportForEdit.ContentType = value));
        AddReadOnlyTextField(content, 3, _localizer["Search Criteria"].Value, ReportForEdit.QueryString,
            EventCallback.Factory.Create<string>(this, value => ReportForEdit.QueryString = value));

        // Exactly one status field is rendered, each case using its own sequence number; a status
        // outside these four cases renders no status field at all. Here T is inferred from the
        // localized string value, and no change callback is passed.
        switch (ReportForEdit.Status)
        {
            case ReportStatus.Pending:
                AddReadOnlyTextField(content, 4, _localizer["Status"].Value, _localizer["Pending"]);
                break;
            case ReportStatus.InProgress:
                AddReadOnlyTextField(content, 5, _localizer["Status"].Value, _localizer["Processing"]);
                break;
            case ReportStatus.Completed:
                AddReadOnlyTextField(content, 6, _localizer["Status"].Value, _localizer["Completed"]);
                break;
            case ReportStatus.Failed:
                AddReadOnlyTextField(content, 7, _localizer["Status"].Value, _localizer["Failed"]);
                break;
        }

        content.OpenComponent<MudDivider>(8);
        content.AddAttribute(9, "Style", "margin-bottom:10px");
        content.CloseComponent();

        content.OpenComponent<MudButton>(10);
        content.AddAttribute(11, "Variant", Variant.Filled);
        content.AddAttribute(12, "StartIcon", DownloadIcon);
        content.AddAttribute(13, "FullWidth", true);
        content.AddAttribute(14, "Color", Color.Primary);
        // The name shown in the dialog gets ".pdf" added, so FileName "summary" downloads as
        // "summary.pdf", whatever the ContentType is.
        content.AddAttribute(15, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this,
            () => DownloadReport(ReportForEdit.FileName + ".pdf", ReportForEdit.FileUri)));
        content.AddAttribute(16, "ChildContent", (RenderFragment)(buttonContent =>
            buttonContent.AddContent(17, _localizer["Download"].Value)));
        content.CloseComponent();
    }

    private void BuildDialogActions(RenderTreeBuilder actions)
    {
        actions.OpenComponent<MudButton>(0);
        actions.AddAttribute(1, "Variant", Variant.Filled);
        actions.AddAttribute(2, "FullWidth", true);
        actions.AddAttribute(3, "Color", Color.Default);
        actions.AddAttribute(4, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Close));
        actions.AddAttribute(5, "ChildContent", (RenderFragment)(buttonContent =>
            buttonContent.AddContent(6, _localizer["Close"].Value)));
        actions.CloseComponent();
    }

    /// <summary>
    /// Wraps the text field in a region, so the inner sequence numbers 0 to 5 are private to each
    /// call and repeated calls only need distinct outer sequence numbers.
    /// </summary>
    private static void AddReadOnlyTextField<T>(RenderTreeBuilder builder, int sequence, string label, T value, EventCallback<T>? valueChanged = null)
    {
        builder.OpenRegion(sequence);
        builder.OpenComponent<MudTextField<T>>(0);
        builder.AddAttribute(1, "Label", label);
        builder.AddAttribute(2, "ReadOnly", true);
        builder.AddAttribute(3, "Variant", Variant.Outlined);
        builder.AddAttribute(4, "Value", value);
        // Without a callback, ValueChanged is simply not set, rather than being set to an empty
        // callback.
        if (valueChanged.HasValue)
        {
            builder.AddAttribute(5, "ValueChanged", valueChanged.Value);
        }
        builder.CloseComponent();
        builder.CloseRegion();
    }

    private async Task DownloadReport(string reportFileName, string reportFileUri)
    {
        // Delegates the download to a JavaScript function named triggerFileDownload, passing the
        // file name and the URI.
        await _jsRuntime.InvokeVoidAsync("triggerFileDownload", reportFileName, reportFileUri);
    }

    private void Close()
    {
        // Closes the dialog with an OK result whose data is true.
        this.MudDialog.Close(DialogResult.Ok(true));
    }
    /// <summary>
    /// Uses the service's default dialog options, read through an extension method, then defers to
    /// the overload below.
    /// </summary>
    public static async Task Create(IDialogService dialogService, GetReportForEditResponse reportForEdit)
    {
        var options = dialogService.GetDefaultDialogOption();
        await Create(dialogService, reportForEdit, options);
    }

    public static async Task Create(IDialogService dialogService, GetReportForEditResponse reportForEdit, DialogOptions options)
    {
        var parameters = GetDialogParameter(reportForEdit);

        // Uses an empty title, and discards the returned dialog reference, so callers cannot read
        // the result passed by Close.
        await dialogService.ShowAsync<ViewReportDialog>(string.Empty, parameters, options);
    }

    private static DialogParameters<ViewReportDialog> GetDialogParameter(GetReportForEditResponse reportForEdit)
    {
        // The expression-based key ties the value to the ReportForEdit property by name, so
        // renaming the property updates this mapping too.
        DialogParameters<ViewReportDialog> parameters = new()
        {
            { x => x.ReportForEdit, reportForEdit }
        };
        return parameters;
    }
}
