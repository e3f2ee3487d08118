/*
 * Shows a preview of the entry form that a version produces before that version is saved. The
 * public Create overloads map an add or edit API request, together with the data types, into a
 * JournalVersionResponse via JournalVersionsMapper. They then share one private Create that builds
 * the parameters, opens this component through the dialog service with its default options, and
 * waits for the dialog to close. The dialog renders AddRowPreviewPage for the journal and mapped
 * version, with a full-width close button beneath it. Create returns true only when the dialog
 * closes without cancelling and carries a bool true; the built-in close button cancels, so that
 * path returns false.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using MudBlazor;
using Prirovan.DigitalLabJournal.Application.DataTypes;
using Prirovan.DigitalLabJournal.Application.Journals;
using Prirovan.DigitalLabJournal.Application.JournalVersions;
using Prirovan.DigitalLabJournal.Application.JournalVersions.AddJournalVersion;
using Prirovan.DigitalLabJournal.Application.JournalVersions.EditJournalVersion;
using Prirovan.DigitalLabJournal.Client.Contracts.Managers;
using Prirovan.DigitalLabJournal.Client.Contracts.Services;
using Prirovan.DigitalLabJournal.Client.Extensions;
using Prirovan.DigitalLabJournal.Client.Helpers;
using Prirovan.DigitalLabJournal.Client.Infrastructure.JournalVersions;
using Prirovan.DigitalLabJournal.Client.Layouts;
using Prirovan.DigitalLabJournal.Client.Pages.JournalPages.Formgenerator;
using Prirovan.DigitalLabJournal.Client.Services;

namespace Prirovan.DigitalLabJournal.Client.Pages.JournalPages.Journaldesigner.Components;

public class VersionDesignerPreviewDialog : ComponentBase
{
    [Inject] NavigationHistory _navigationHistory { get; set; } = null!;
    [Inject] NavigationManager _navigationManager { get; set; } = null!;
    [Inject] ISnackbar _snackbar { get; set; } = null!;
    [Inject] IDialogService _dialogService { get; set; } = null!;
    [Inject] IBreadcrumbService _breadcrumbService { get; set; } = null!;
    [Inject] ClientNavigationUrls _clientUrls { get; set; } = null!;
    [Inject] IAppStateManager _appStateManager { get; set; } = null!;

    /// <summary>
    /// This is cascaded by MudBlazor only when the component is opened through the dialog service;
    /// OnCloseClick depends on it, so the component must be hosted as a dialog.
    /// </summary>
    [CascadingParameter] private MudDialogInstance MudDialog { get; set; } = null!;
    [Parameter] public IStringLocalizer Localizer { get; set; } = null!;
    /// <summary>
    /// Filled by GetDialogParameter with the localized "Add Entry Preview" text and shown in
    /// TitleContent, because ShowAsync is given an empty title.
    /// </summary>
    [Parameter] public string Title { get; set; } = null!;
    [Parameter] public JournalResponse Journal { get; set; } = null!;
    [Parameter] public JournalVersionResponse Version { get; set; } = null!;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudDialog>(0);
        builder.AddComponentParameter(1, "DefaultFocus", DefaultFocus.Element);
        // Turning off gutters removes the dialog's default side padding around the embedded
        // preview page.
        builder.AddComponentParameter(2, "Gutters", false);
        builder.AddAttribute(3, "TitleContent", (RenderFragment)(title =>
        {
            title.OpenComponent<MudText>(4);
            title.AddComponentParameter(5, "Typo", Typo.h5);
            title.AddAttribute(6, "ChildContent", (RenderFragment)(text => text.AddContent(7, Title)));
            title.CloseComponent();
        }));
        builder.AddAttribute(8, "DialogContent", (RenderFragment)(content =>
        {
            // The preview page gets the mapped, unsaved version, so it renders from the request
            // data rather than from a stored version.
            content.OpenComponent<AddRowPreviewPage>(9);
            content.AddComponentParameter(10, "Journal", Journal);
            content.AddComponentParameter(11, "Version", Version);
            content.CloseComponent();
            content.AddMarkupContent(12, "\r\n\r\n        ");
            content.OpenComponent<MudContainer>(13);
            content.AddComponentParameter(14, "MaxWidth", MaxWidth.Medium);
            content.AddAttribute(15, "ChildContent", (RenderFragment)(container =>
            {
                container.OpenComponent<MudButton>(16);
                container.AddComponentParameter(17, "Variant", Variant.Filled);
                container.AddComponentParameter(18, "ButtonType", ButtonType.Button);
                container.AddComponentParameter(19, "FullWidth", true);
                container.AddComponentParameter(20, "Color", Color.Default);
                container.AddComponentParameter(21, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, OnCloseClick));
                container.AddAttribute(22, "ChildContent", (RenderFragment)(button =>
                {
                    button.OpenComponent<MudIcon>(23);
                    button.AddComponentParameter(24, "Icon", DrasalixIcons.Close);
                    button.CloseComponent();
                    button.AddMarkupContent(25, "\r\n                ");
                    button.OpenComponent<MudText>(26);
                    button.AddAttribute(27, "ChildContent", (RenderFragment)(text => text.AddContent(28, Localizer["Close"].Value)));
                    button.CloseComponent();
                }));
                container.CloseComponent();
            }));
            content.CloseComponent();
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// Cancelling sets Canceled to true on the result, so the awaiting Create returns false.
    /// </summary>
    private void OnCloseClick() => MudDialog.Cancel();

    /// <summary>
    /// Add path: the mapper builds the version only from the request and data types, with no
    /// version index.
    /// </summary>
    public static async Task<bool> Create(
        IDialogService dialogService,
        IStringLocalizer localizer,
        JournalVersionsMapper versionsMapper,
        AddJournalVersionApiRequest addJournalVersionApiRequest,
        JournalResponse journal,
        List<DataTypeResponse> dataTypes)
    {
        var version = versionsMapper.Map(addJournalVersionApiRequest, dataTypes);
        // All previews open with the same shared default options from the dialog service
        // extension.
        var options = dialogService.GetDefaultDialogOption();
        return await Create(dialogService, localizer, version, journal, options);
    }

    /// <summary>
    /// Edit path: versionIndex is handed to the mapper along with the request so the preview
    /// describes the version being edited.
    /// </summary>
    public static async Task<bool> Create(
        IDialogService dialogService,
        IStringLocalizer localizer,
        JournalVersionsMapper versionsMapper,
        EditJournalVersionApiRequest editJournalVersionApiRequest,
        JournalResponse journal,
        List<DataTypeResponse> dataTypes,
        int versionIndex)
    {
        var version = versionsMapper.Map(editJournalVersionApiRequest, dataTypes, versionIndex);
        var options = dialogService.GetDefaultDialogOption();
        return await Create(dialogService, localizer, version, journal, options);
    }

    private static async Task<bool> Create(
        IDialogService dialogService,
        IStringLocalizer localizer,
        JournalVersionResponse journalVersionResponse,
        JournalResponse journal,
        DialogOptions dialogOptions)
    {
        var parameters = GetDialogParameter(localizer, journalVersionResponse, journal);
        // An empty title is passed because the visible title comes from the TitleContent fragment
        // and the Title parameter.
        var dialog = await dialogService.ShowAsync<VersionDesignerPreviewDialog>(string.Empty, parameters, dialogOptions);
        // Completes only when the dialog is closed or cancelled.
        var dialogResult = await dialog.Result;
        // Example outcomes: Cancel gives Canceled true and returns false; a close whose data is
        // true returns true; data that is not a bool, or a null result, falls through and returns
        // false.
        if (dialogResult?.Canceled is false && dialogResult.Data is bool result)
        {
            return result;
        }

        return false;
    }

    private static DialogParameters<VersionDesignerPreviewDialog> GetDialogParameter
    (
        IStringLocalizer localizer,
        JournalVersionResponse journalVersionResponse,
        JournalResponse journal
    )
    {
        var parameters = new DialogParameters<VersionDesignerPreviewDialog>();
        // The indexer yields a LocalizedString, which converts implicitly to the string type of
        // Title.
        parameters.Add(x => x.Title, localizer["Add Entry Preview"]);
        parameters.Add(x => x.Journal, journal);
        parameters.Add(x => x.Version, journalVersionResponse);
        // The dialog's own close-button text uses the same localizer the caller supplied.
        parameters.Add(x => x.Localizer, localizer);
        return parameters;
    }
}
