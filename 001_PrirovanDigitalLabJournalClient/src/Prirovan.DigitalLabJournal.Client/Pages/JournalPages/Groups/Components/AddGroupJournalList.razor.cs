/*
 * Renders an outlined button that opens a journal-picking dialog, then a Telerik grid listing the
 * selected journals, each with a delete button. The dialog is given the full journal pool, the
 * current selection and the group name, and a non-null result replaces the selection. Both adding
 * and deleting raise SelectedJournalsChanged with the new list and then call Reset, which tells
 * the captured grid to rebind. When Journals is null, only the button is rendered.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using MudBlazor;
using Prirovan.DigitalLabJournal.Application.Journals;
using Prirovan.DigitalLabJournal.Client.Components;
using Prirovan.DigitalLabJournal.Client.Contracts.Managers;
using Prirovan.DigitalLabJournal.Client.Contracts.Services;
using Prirovan.DigitalLabJournal.Client.Helpers;
using Prirovan.DigitalLabJournal.Client.Layouts;
using Prirovan.DigitalLabJournal.Client.Services;
using Telerik.Blazor;
using Telerik.Blazor.Components;

namespace Prirovan.DigitalLabJournal.Client.Pages.JournalPages.Groups.Components;

public class AddGroupJournalList : ComponentBase
{
    /// <summary>
    /// Disables only the add button; the per-row delete buttons ignore it.
    /// </summary>
    [Parameter] public bool IsDisable { get; set; }
    /// <summary>
    /// Full pool handed to the dialog; a null value suppresses the grid entirely (see the early
    /// return in BuildRenderTree).
    /// </summary>
    [Parameter] public List<JournalResponse> Journals { get; set; } = new List<JournalResponse>();
    /// <summary>
    /// Bound directly as the grid's Data. It is replaced wholesale by a dialog result but mutated
    /// in place by a row delete, so the parent's list can change without reassignment.
    /// </summary>
    [Parameter] public List<JournalResponse> SelectedJournals { get; set; } = new List<JournalResponse>();
    [Parameter] public IStringLocalizer Localizer { get; set; }
    [Parameter] public string GroupName { get; set; }
    /// <summary>
    /// Raised after each add or delete, always before the grid is rebound.
    /// </summary>
    [Parameter] public EventCallback<List<JournalResponse>> SelectedJournalsChanged { get; set; }

    [Inject] private NavigationHistory _navigationHistory { get; set; }
    [Inject] private NavigationManager _navigationManager { get; set; }
    [Inject] private ISnackbar _snackbar { get; set; }
    [Inject] private IDialogService _dialogService { get; set; }
    [Inject] private IBreadcrumbService _breadcrumbService { get; set; }
    [Inject] private ClientNavigationUrls _clientUrls { get; set; }
    [Inject] private IAppStateManager _appStateManager { get; set; }

    /// <summary>
    /// Filled by the reference capture when the grid renders. It stays null until then, which is
    /// why Reset uses a null-conditional call.
    /// </summary>
    private TelerikGrid<JournalResponse> _telerikGridRef;

    /// <summary>
    /// The sequence numbers are fixed literals that the renderer uses to diff frames, so they must
    /// stay unique and in source order when markup is added or moved.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudButton>(0);
        builder.AddComponentParameter(1, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, OpenAddJournalsDialog));
        builder.AddComponentParameter(2, "Size", Size.Small);
        builder.AddComponentParameter(3, "Variant", Variant.Outlined);
        builder.AddComponentParameter(4, "Class", "my-4");
        builder.AddComponentParameter(5, "Color", Color.Primary);
        builder.AddComponentParameter(6, "Disabled", IsDisable);
        builder.AddAttribute(7, "ChildContent", (RenderFragment)(buttonContent =>
        {
            buttonContent.OpenComponent<MudIcon>(8);
            buttonContent.AddComponentParameter(9, "Icon", DrasalixIcons.Add);
            buttonContent.CloseComponent();
            buttonContent.AddMarkupContent(10, "\r\n    ");
            buttonContent.OpenComponent<MudText>(11);
            buttonContent.AddAttribute(12, "ChildContent", (RenderFragment)(textContent =>
            {
                textContent.AddContent(13, Localizer["Journals"].Value);
            }));
            buttonContent.CloseComponent();
        }));
        builder.CloseComponent();

        // Returning here skips the grid block, so a null pool leaves only the button.
        if (Journals is null)
        {
            return;
        }

        builder.OpenElement(14, "div");
        builder.OpenComponent<TelerikRootComponent>(15);
        builder.AddAttribute(16, "ChildContent", (RenderFragment)(rootContent =>
        {
            rootContent.OpenComponent<TelerikGrid<JournalResponse>>(17);
            rootContent.AddComponentParameter(18, "Pageable", false);
            rootContent.AddComponentParameter(19, "Sortable", true);
            rootContent.AddComponentParameter(20, "Groupable", false);
            rootContent.AddComponentParameter(21, "Reorderable", false);
            rootContent.AddComponentParameter(22, "Resizable", false);
            rootContent.AddComponentParameter(23, "FilterMode", GridFilterMode.None);
            rootContent.AddComponentParameter(24, "EditMode", GridEditMode.None);
            // The same list instance is passed rather than a copy. After the in-place removal in
            // DeleteJournalHandler, the grid is told to Rebind so it redraws.
            rootContent.AddComponentParameter(25, "Data", (IEnumerable<JournalResponse>)SelectedJournals);
            rootContent.AddAttribute(26, "GridColumns", (RenderFragment)(columns =>
            {
                columns.OpenComponent<GridColumn>(27);
                columns.AddComponentParameter(28, "Field", "Name");
                columns.AddComponentParameter(29, "Title", Localizer["Journal Name"].Value);
                columns.CloseComponent();
                columns.AddMarkupContent(30, "\r\n                    ");

                columns.OpenComponent<GridColumn>(31);
                columns.AddComponentParameter(32, "Field", "QMCode");
                columns.AddComponentParameter(33, "Title", Localizer["QM-Code"].Value);
                columns.CloseComponent();
                columns.AddMarkupContent(34, "\r\n                    ");

                columns.OpenComponent<GridColumn>(35);
                columns.AddComponentParameter(36, "TextAlign", (ColumnTextAlign?)ColumnTextAlign.Center);
                columns.AddComponentParameter(37, "Width", "70px");
                // The template context is cast to JournalResponse, and that row's object is
                // captured so each delete button removes its own row. A non-JournalResponse
                // context would yield null here.
                columns.AddAttribute(38, "Template", (RenderFragment<object>)(context => cell =>
                {
                    var journal = context as JournalResponse;
                    cell.OpenComponent<MudTooltip>(39);
                    cell.AddComponentParameter(40, "Text", Localizer["Delete"].Value);
                    cell.AddAttribute(41, "ChildContent", (RenderFragment)(tooltipContent =>
                    {
                        tooltipContent.OpenComponent<MudIconButton>(42);
                        tooltipContent.AddComponentParameter(43, "Size", Size.Small);
                        tooltipContent.AddComponentParameter(44, "Variant", Variant.Outlined);
                        tooltipContent.AddComponentParameter(45, "Class", "mr-1");
                        tooltipContent.AddComponentParameter(46, "Icon", DrasalixIcons.Delete);
                        tooltipContent.AddComponentParameter(47, "Color", Color.Error);
                        tooltipContent.AddComponentParameter(48, "OnClick",
                            EventCallback.Factory.Create<MouseEventArgs>(this, () => DeleteJournalHandler(journal)));
                        tooltipContent.CloseComponent();
                    }));
                    cell.CloseComponent();
                }));
                columns.CloseComponent();
            }));
            // Runs on every render of this fragment, keeping _telerikGridRef pointing at the live
            // grid instance.
            rootContent.AddComponentReferenceCapture(49, gridRef => _telerikGridRef = (TelerikGrid<JournalResponse>)gridRef);
            rootContent.CloseComponent();
        }));
        builder.CloseComponent();
        builder.CloseElement();
    }

    /// <summary>
    /// A null dialog result is treated as cancellation and changes nothing. Otherwise the local
    /// parameter is replaced first, the parent is notified, and the grid rebinds to the new list.
    /// </summary>
    private async Task OpenAddJournalsDialog()
    {
        var modalResult =
            await JournalsDialog.Create(_dialogService, Journals, SelectedJournals, GroupName);

        if (modalResult is not null)
        {
            SelectedJournals = modalResult;
            await SelectedJournalsChanged.InvokeAsync(modalResult);
            Reset();
        }
    }

    /// <summary>
    /// List.Remove drops only the first item equal to the argument and returns false if none
    /// matches. The callback and rebind still run in that case, passing the unchanged list.
    /// </summary>
    private async Task DeleteJournalHandler(JournalResponse journalResponse)
    {
        SelectedJournals.Remove(journalResponse);

        await SelectedJournalsChanged.InvokeAsync(SelectedJournals);
        Reset();
    }

    /// <summary>
    /// Public so a parent can force a redraw after changing SelectedJournals itself. It is a no-op
    /// before the grid has rendered.
    /// </summary>
    public void Reset() => _telerikGridRef?.Rebind();
}
