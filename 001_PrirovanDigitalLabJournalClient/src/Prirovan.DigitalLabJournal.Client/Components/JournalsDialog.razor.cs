/*
 * Shows a modal dialog in which the user picks journals for a named group, and returns the chosen
 * list to whoever opened it. The static Create methods build the dialog parameters, open the
 * dialog through IDialogService and await its result. While the dialog is open, the
 * JournalSelectionTable reports each new selection back into SelectedJournals. Submit closes the
 * dialog with that list as its data, and Cancel closes it without data. Create turns either
 * outcome into a list, or null when the dialog was cancelled.
 */
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using MudBlazor;
using Prirovan.DigitalLabJournal.Application.Journals;
using Prirovan.DigitalLabJournal.Client.Contracts.Managers;
using Prirovan.DigitalLabJournal.Client.Contracts.Services;
using Prirovan.DigitalLabJournal.Client.Extensions;
using Prirovan.DigitalLabJournal.Client.Helpers;
using Prirovan.DigitalLabJournal.Client.Layouts;
using Prirovan.DigitalLabJournal.Client.Services;

namespace Prirovan.DigitalLabJournal.Client.Components;

public class JournalsDialog : CancelableComponent
{
    /// <summary>
    /// Cascaded by MudBlazor only when the component is shown through IDialogService, as Create
    /// does; Cancel and Submit call into it, so rendering the component any other way leaves them
    /// nothing to close.
    /// </summary>
    [CascadingParameter]
    private MudDialogInstance MudDialog { get; set; }
    [Parameter] public string GroupName { get; set; }
    [Parameter] public List<JournalResponse> Journals { get; set; }
    /// <summary>
    /// Starts as the caller's selection, is replaced whenever the table reports a new selection,
    /// and is what Submit hands back as the dialog result.
    /// </summary>
    [Parameter] public List<JournalResponse> SelectedJournals { get; set; }
    [Parameter] public EventCallback<JournalResponse> SelectedJournalsChanged { get; set; }
    [Inject]private IStringLocalizer<JournalsDialog> _localizer { get; set; } = default!;
    [Inject]private NavigationHistory _navigationHistory { get; set; } = default!;
    [Inject]private NavigationManager _navigationManager { get; set; } = default!;
    [Inject]private ISnackbar _snackbar { get; set; } = default!;
    [Inject]private IDialogService _dialogService { get; set; } = default!;
    [Inject]private IBreadcrumbService _breadcrumbService { get; set; } = default!;
    [Inject]private ClientNavigationUrls _clientUrls { get; set; } = default!;

    [Inject] private IAppStateManager _appStateManager { get; set; } = default!;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // The numeric sequence values let Blazor's diffing match each frame between renders; each
        // must stay constant for its position in the code, so new frames need fresh numbers rather
        // than renumbering.
        builder.OpenElement(0, "div");
        builder.OpenComponent<MudBlazor.MudDialog>(1);
        builder.AddComponentParameter(2, "DefaultFocus", DefaultFocus.Element);
        builder.AddAttribute(3, "TitleContent", (RenderFragment)(title =>
        {
            title.OpenComponent<MudText>(4);
            title.AddComponentParameter(5, "Typo", Typo.h5);
            title.AddAttribute(6, "ChildContent", (RenderFragment)(text =>
            {
                text.OpenComponent<MudIcon>(7);
                text.AddComponentParameter(8, "Icon", DrasalixIcons.Journal);
                text.AddComponentParameter(9, "Class", "mb-n1");
                text.CloseComponent();
                text.AddMarkupContent(10, " ");
                // The group name follows the journal icon and a single space; it is plain text
                // content, so markup in the name is not interpreted.
                text.AddContent(11, GroupName);
            }));
            title.CloseComponent();
            title.OpenComponent<MudText>(12);
            title.AddComponentParameter(13, "Typo", Typo.h6);
            title.AddAttribute(14, "ChildContent", (RenderFragment)(text =>
                text.AddContent(15, _localizer["Please choose list of journals for the group"].Value)));
            title.CloseComponent();
        }));
        builder.AddAttribute(16, "DialogContent", (RenderFragment)(content =>
        {
            content.OpenElement(17, "div");
            content.AddAttribute(18, "class", "journalTable-container");
            content.OpenComponent<JournalSelectionTable>(19);
            content.AddComponentParameter(20, "Journals", Journals);
            content.AddComponentParameter(21, "SelectedJournals", SelectedJournals);
            content.AddComponentParameter(22, "SelectedJournalsChanged",
                EventCallback.Factory.Create<List<JournalResponse>>(this, value => SelectedJournals = value));
            content.CloseComponent();
            content.CloseElement();

            content.OpenElement(23, "div");
            content.AddAttribute(24, "class", "d-flex align-center gap-2 py-3");

            content.OpenComponent<MudButton>(25);
            content.AddComponentParameter(26, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Submit));
            content.AddComponentParameter(27, "Size", Size.Small);
            content.AddComponentParameter(28, "Variant", Variant.Filled);
            content.AddComponentParameter(29, "Color", Color.Success);
            content.AddComponentParameter(30, "FullWidth", true);
            content.AddAttribute(31, "ChildContent", (RenderFragment)(button =>
            {
                button.OpenComponent<MudText>(32);
                button.AddAttribute(33, "ChildContent", (RenderFragment)(text =>
                    text.AddContent(34, _localizer["Submit"].Value)));
                button.CloseComponent();
            }));
            content.CloseComponent();

            content.OpenComponent<MudButton>(35);
            content.AddComponentParameter(36, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Cancel));
            content.AddComponentParameter(37, "Size", Size.Small);
            content.AddComponentParameter(38, "Variant", Variant.Filled);
            content.AddComponentParameter(39, "Color", Color.Default);
            content.AddComponentParameter(40, "FullWidth", true);
            content.AddAttribute(41, "ChildContent", (RenderFragment)(button =>
            {
                button.OpenComponent<MudText>(42);
                button.AddAttribute(43, "ChildContent", (RenderFragment)(text =>
                    text.AddContent(44, _localizer["Cancel"].Value)));
                button.CloseComponent();
            }));
            content.CloseComponent();

            content.CloseElement();
        }));
        builder.CloseComponent();
        builder.CloseElement();
    }

    private void Cancel() => MudDialog.Cancel();

    /// <summary>
    /// Passes the current list as the dialog's data, which Create reads back from dialog.Result.
    /// </summary>
    private void Submit() => MudDialog.Close(
        SelectedJournals
    );
    
    public static async Task<List<JournalResponse>> Create(IDialogService dialogService, List<JournalResponse> journals, List<JournalResponse> selectedJournals, string groupName)
    {
        // Takes the shared default options from the GetDefaultDialogOption extension, so callers
        // without special needs get consistent dialog behaviour.
        var options = dialogService.GetDefaultDialogOption();

        return await Create(dialogService, journals, selectedJournals, groupName, options);
    }

    public static async Task<List<JournalResponse>> Create(IDialogService dialogService, List<JournalResponse> journals, List<JournalResponse> selectedJournals, string groupName, DialogOptions options)
    {
        var parameters = GetDialogParameter(journals, selectedJournals, groupName);
        
        // The title string is empty because the TitleContent fragment renders the visible heading.
        var dialog = await dialogService.ShowAsync<JournalsDialog>(string.Empty, parameters, options);
        
        // Suspends until the user submits or cancels.
        var result = await dialog.Result;

        // Cancel gives null; Submit with a list gives that same list; data of any other type also
        // yields null through the as cast, so callers must handle null as "no answer".
        return result.Canceled || result.Data == null ? null : result.Data as List<JournalResponse>;
    }
    
    /// <summary>
    /// The typed parameter expressions bind each value to its property by member expression rather
    /// than by a string name.
    /// </summary>
    private static DialogParameters<JournalsDialog> GetDialogParameter(List<JournalResponse> journals, List<JournalResponse> selectedJournals, string groupName) => new()
    {
        { x => x.GroupName, groupName},
        { x => x.Journals, journals},
        { x => x.SelectedJournals, selectedJournals}
    };
}
