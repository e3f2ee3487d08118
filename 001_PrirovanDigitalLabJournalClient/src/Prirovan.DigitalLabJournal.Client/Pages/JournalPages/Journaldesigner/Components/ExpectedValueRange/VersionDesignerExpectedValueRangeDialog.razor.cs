/*
 * Shows a MudBlazor dialog that hosts VersionDesignerExpectedValueRangeForm and hands the edited
 * expected value range back to the caller. Callers await the static Create method. It packs the
 * arguments into dialog parameters, opens the dialog and waits for its result. The form's
 * valid-submit callback closes the dialog with the ExpectedValueRange parameter it was given,
 * while its cancel callback leaves Create returning null. The render tree is built in code instead
 * of markup.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Localization;
using MudBlazor;
using Prirovan.DigitalLabJournal.Application.JournalVersions.ExpectedValueRangeApi;
using Prirovan.DigitalLabJournal.Client.Contracts.Managers;
using Prirovan.DigitalLabJournal.Client.Contracts.Services;
using Prirovan.DigitalLabJournal.Client.Extensions;
using Prirovan.DigitalLabJournal.Client.Helpers;
using Prirovan.DigitalLabJournal.Client.Services;

namespace Prirovan.DigitalLabJournal.Client.Pages.JournalPages.Journaldesigner.Components.ExpectedValueRange;

public class VersionDesignerExpectedValueRangeDialog : ComponentBase
{
    /// <summary>
    /// Cascaded by the MudBlazor dialog host, so it is present when the component is opened through
    /// the dialog service, as Create does.
    /// </summary>
    [CascadingParameter] private MudDialogInstance MudDialog { get; set; }

    [Parameter] public string Title { get; set; }
    /// <summary>
    /// Defaults to a new request when no value is passed, but Create always passes its own
    /// argument, which may be null.
    /// </summary>
    [Parameter] public ExpectedValueRangeApiRequest ExpectedValueRange { get; set; } = new();
    [Parameter] public IStringLocalizer Localizer { get; set; }
    [Parameter] public bool EditMode { get; set; }

    [Inject] private NavigationHistory _navigationHistory { get; set; }
    [Inject] private NavigationManager _navigationManager { get; set; }
    [Inject] private ISnackbar _snackbar { get; set; }
    [Inject] private IDialogService _dialogService { get; set; }
    [Inject] private IBreadcrumbService _breadcrumbService { get; set; }
    [Inject] private ClientNavigationUrls _clientUrls { get; set; }
    [Inject] private IAppStateManager _appStateManager { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // The sequence numbers 0 to 13 are fixed per source position so the renderer can diff
        // consistently, including inside the nested fragments.
        builder.OpenComponent<MudBlazor.MudDialog>(0);
        builder.AddComponentParameter(1, nameof(MudBlazor.MudDialog.DefaultFocus), DefaultFocus.Element);
        builder.AddAttribute(2, nameof(MudBlazor.MudDialog.TitleContent), (RenderFragment)(titleBuilder =>
        {
            titleBuilder.OpenComponent<MudText>(3);
            titleBuilder.AddComponentParameter(4, nameof(MudText.Typo), Typo.h5);
            titleBuilder.AddAttribute(5, nameof(MudText.ChildContent), (RenderFragment)(textBuilder =>
            {
                textBuilder.AddContent(6, Title);
            }));
            titleBuilder.CloseComponent();
        }));
        builder.AddAttribute(7, nameof(MudBlazor.MudDialog.DialogContent), (RenderFragment)(contentBuilder =>
        {
            contentBuilder.OpenComponent<VersionDesignerExpectedValueRangeForm>(8);
            // These parameter names are plain strings, so they must match the form's parameter
            // names exactly, and a mismatch only shows at runtime.
            contentBuilder.AddComponentParameter(9, "ExpectedValueRange", ExpectedValueRange);
            // Creating the callback with this as receiver lets the framework re-render this
            // component after the handler runs.
            contentBuilder.AddComponentParameter(10, "OnValidSubmit", EventCallback.Factory.Create(this, OnValidSubmit));
            contentBuilder.AddComponentParameter(11, "OnCancelClick", EventCallback.Factory.Create(this, OnCancelClick));
            contentBuilder.AddComponentParameter(12, "Localizer", Localizer);
            contentBuilder.AddComponentParameter(13, "EditMode", EditMode);
            contentBuilder.CloseComponent();
        }));
        builder.CloseComponent();
    }

    public static async Task<ExpectedValueRangeApiRequest> Create(IDialogService dialogService, IStringLocalizer localizer, string title, 
        ExpectedValueRangeApiRequest expectedValueRange, bool editMode)
    {
        DialogOptions dialogOptions = dialogService.GetDefaultDialogOption();       

        var parameters = GetParameters(localizer, title, expectedValueRange, editMode);

        // The title argument is empty because the TitleContent fragment already renders Title.
        IDialogReference dialog = await dialogService.ShowAsync<VersionDesignerExpectedValueRangeDialog>(string.Empty, parameters, dialogOptions);

        DialogResult result = await dialog.Result;
        ExpectedValueRangeApiRequest resultData = null;

        // A cancelled dialog, missing data, or data of another type all lead to a null return, so
        // callers must treat null as "nothing saved".
        if (!result.Canceled && result.Data != null)
        {
            resultData = result.Data as ExpectedValueRangeApiRequest;
        }
        return resultData;
    }

    private static DialogParameters<VersionDesignerExpectedValueRangeDialog> GetParameters(IStringLocalizer localizer, string title, 
        ExpectedValueRangeApiRequest expectedValueRange, bool editMode)
    {
        return new DialogParameters<VersionDesignerExpectedValueRangeDialog>
        {
            { x => x.Localizer, localizer },
            { x => x.Title, title },
            { x => x.ExpectedValueRange, expectedValueRange },
            { x => x.EditMode, editMode }
        };
    }

    private void OnValidSubmit()
    {
        // The Ok result carries the same ExpectedValueRange the form edited, which Create then
        // reads from result.Data.
        MudDialog.Close(DialogResult.Ok(ExpectedValueRange));
    }

    private void OnCancelClick()
    {
        // Cancelling marks the result as Canceled, so Create returns null.
        MudDialog.Cancel();
    }
}
