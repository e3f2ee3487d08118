/*
 * Renders a journal list as a Telerik grid built in code, with MudBlazor buttons in each row to
 * add entries, view entries, show a QR code, lock or unlock, delete and view versions. The rows
 * come from the Journals parameter, and the grid pages, sorts and filters them. The component
 * never changes a journal itself: confirmed lock and unlock requests go to the parent through
 * OnLock and OnUnlock. The parent also controls row highlighting through the public highlight
 * methods and RefreshGrid. RefreshGrid uses the grid reference captured during rendering. Paging
 * state is kept in fields so that re-renders keep the user's page and page size.
 */
using MudBlazor;
using Prirovan.DigitalLabJournal.Client.Components;
using Prirovan.DigitalLabJournal.Client.Contracts.Managers;
using Prirovan.DigitalLabJournal.Client.Contracts.Services;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using Prirovan.DigitalLabJournal.Application.Journals;
using Prirovan.DigitalLabJournal.Client.Helpers;
using Prirovan.DigitalLabJournal.Client.Layouts;
using Prirovan.DigitalLabJournal.Client.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Telerik.Blazor;
using Telerik.Blazor.Components;

namespace Prirovan.DigitalLabJournal.Client.Pages.JournalPages.Journals.Components;

public class JournalsTable : ComponentBase
{
    [Inject]
    private IStringLocalizer<JournalsPage> _localizer { get; set; }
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

    /// <summary>
    /// Passed to the grid unchanged as its Data, so the grid pages, sorts and filters this list in
    /// memory.
    /// </summary>
    [Parameter]
    public List<JournalResponse> Journals { get; set; }
    /// <summary>
    /// Raised only after the user accepts the lock confirmation dialog; the parent does the actual
    /// locking.
    /// </summary>
    [Parameter]
    public EventCallback<JournalResponse> OnLock { get; set; }
    [Parameter]
    public EventCallback<JournalResponse> OnUnlock { get; set; }

    /// <summary>
    /// Passed into the grid on every render and updated through PageSizeChanged; the initial 15
    /// matches the first entry of _pageSizes.
    /// </summary>
    private int _pageSize = 15;
    private int _currentPage = 1;

    /// <summary>
    /// The null entry is the pager's option to show all rows instead of a fixed count.
    /// </summary>
    private List<int?> _pageSizes = new List<int?>() { 15, 30, 50, null };

    /// <summary>
    /// Ids of journals whose rows OnRowRender marks with the "highlight" CSS class. Changes take
    /// effect only when the grid renders its rows again.
    /// </summary>
    private List<Guid> _highlightRows = new();

    /// <summary>
    /// Guards BuildRenderTree so nothing renders until OnInitialized has run.
    /// </summary>
    private bool _isInitialized;
    /// <summary>
    /// Set by the reference capture in RenderGrid, so it stays null until the grid has rendered
    /// once.
    /// </summary>
    private TelerikGrid<JournalResponse> _telerikGridRef;

    protected override void OnInitialized()
    {

        base.OnInitialized();

        try
        {
        }
        finally
        {
            // Setting the flag in the finally block makes it true even if the try block throws.
            _isInitialized = true;
        }
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // While this returns early, the render tree is empty and no grid reference is captured.
        if (!_isInitialized)
        {
            return;
        }

        builder.OpenElement(0, "div");
        // Telerik components need a TelerikRootComponent ancestor, so the grid is rendered as its
        // child content.
        builder.OpenComponent<TelerikRootComponent>(1);
        builder.AddAttribute(2, "ChildContent", (RenderFragment)RenderGrid);
        builder.CloseComponent();
        builder.CloseElement();
    }

    private void RenderGrid(RenderTreeBuilder builder)
    {
        builder.OpenComponent<TelerikGrid<JournalResponse>>(0);
        builder.AddComponentParameter(1, "Pageable", true);
        builder.AddComponentParameter(2, "Sortable", true);
        builder.AddComponentParameter(3, "Groupable", false);
        builder.AddComponentParameter(4, "Reorderable", true);
        builder.AddComponentParameter(5, "Resizable", true);
        builder.AddComponentParameter(6, "FilterMode", GridFilterMode.FilterMenu);
        builder.AddComponentParameter(7, "EditMode", GridEditMode.None);
        // The same list instance is passed on each render.
        builder.AddComponentParameter(8, "Data", Journals);
        builder.AddComponentParameter(9, "OnRowRender", new Action<GridRowRenderEventArgs>(OnRowRender));
        builder.AddComponentParameter(10, "PageSize", _pageSize);
        // Storing the grid's new page size here makes the next render pass the same value back.
        // Without it, any re-render would reset the grid to 15 rows.
        builder.AddComponentParameter(11, "PageSizeChanged", EventCallback.Factory.Create<int>(this, value => _pageSize = value));
        builder.AddComponentParameter(12, "Page", _currentPage);
        // Works the same way for the current page number.
        builder.AddComponentParameter(13, "PageChanged", EventCallback.Factory.Create<int>(this, value => _currentPage = value));
        builder.AddAttribute(14, "GridSettings", (RenderFragment)RenderGridSettings);
        builder.AddAttribute(15, "GridColumns", (RenderFragment)RenderGridColumns);
        // The captured instance is what RefreshGrid calls Rebind on.
        builder.AddComponentReferenceCapture(16, reference => _telerikGridRef = (TelerikGrid<JournalResponse>)reference);
        builder.CloseComponent();
    }

    private void RenderGridSettings(RenderTreeBuilder builder)
    {
        // The pager sits above the grid and shows five page buttons, a page number input and the
        // page size dropdown from _pageSizes.
        builder.OpenComponent<GridPagerSettings>(0);
        builder.AddComponentParameter(1, "InputType", PagerInputType.Input);
        builder.AddComponentParameter(2, "PageSizes", _pageSizes);
        builder.AddComponentParameter(3, "ButtonCount", 5);
        builder.AddComponentParameter(4, "Adaptive", true);
        builder.AddComponentParameter(5, "Position", PagerPosition.Top);
        builder.CloseComponent();
    }

    private void RenderGridColumns(RenderTreeBuilder builder)
    {
        // This column has no Field; its template shows the Entry and Entries buttons, and
        // filtering and grouping are turned off for it.
        builder.OpenComponent<GridColumn>(0);
        builder.AddComponentParameter(1, "Width", "220px");
        builder.AddComponentParameter(2, "Filterable", false);
        builder.AddComponentParameter(3, "TextAlign", ColumnTextAlign.Center);
        builder.AddComponentParameter(4, "Groupable", false);
        builder.AddAttribute(5, "Template", JournalTemplate(RenderEntryButtons));
        builder.CloseComponent();

        builder.OpenComponent<GridColumn>(6);
        // The Field string must match the JournalResponse property name exactly, because the grid
        // binds, sorts and filters by it.
        builder.AddComponentParameter(7, "Field", "QMCode");
        builder.AddComponentParameter(8, "Title", _localizer["QM-Code"].Value);
        builder.AddComponentParameter(9, "Width", "150px");
        builder.CloseComponent();

        builder.OpenComponent<GridColumn>(10);
        builder.AddComponentParameter(11, "Field", "Name");
        builder.AddComponentParameter(12, "Title", _localizer["Name"].Value);
        builder.CloseComponent();

        builder.OpenComponent<GridColumn>(13);
        // This column is template-only: the department name comes from AggregatedData, not from a
        // bound Field.
        builder.AddComponentParameter(14, "Title", _localizer["Department"].Value);
        builder.AddAttribute(15, "Template", JournalTemplate(RenderDepartment));
        builder.CloseComponent();

        builder.OpenComponent<GridColumn>(16);
        builder.AddComponentParameter(17, "Title", _localizer["Is Locked"].Value);
        builder.AddComponentParameter(18, "TextAlign", ColumnTextAlign.Center);
        builder.AddComponentParameter(19, "Width", "140px");
        builder.AddAttribute(20, "Template", JournalTemplate(RenderIsLocked));
        builder.CloseComponent();

        builder.OpenComponent<GridColumn>(21);
        builder.AddComponentParameter(22, "Width", "295px");
        builder.AddComponentParameter(23, "Filterable", false);
        builder.AddComponentParameter(24, "TextAlign", ColumnTextAlign.Center);
        builder.AddComponentParameter(25, "Groupable", false);
        builder.AddAttribute(26, "Template", JournalTemplate(RenderJournalActions));
        builder.CloseComponent();
    }

    /// <summary>
    /// The grid passes the row to a column Template as object. This adapter casts it with "as" and
    /// hands the typed journal to the given render method. Each call builds a new fragment, so
    /// every column keeps its own render method.
    /// </summary>
    private static RenderFragment<object> JournalTemplate(Action<RenderTreeBuilder, JournalResponse> render)
        => context => builder => render(builder, context as JournalResponse);

    private void RenderEntryButtons(RenderTreeBuilder builder, JournalResponse journal)
    {
        builder.OpenComponent<MudButton>(0);
        builder.AddComponentParameter(1, "Href", (string)_clientUrls.AddRowPage(journal.Id));
        // Both entry buttons use the same rule, so a locked journal, or one without an active
        // version, allows neither adding nor viewing entries.
        builder.AddComponentParameter(2, "Disabled", CheckJournalIsLockedOrDoesNotHaveActiveVersion(journal));
        builder.AddComponentParameter(3, "Size", Size.Small);
        builder.AddComponentParameter(4, "Variant", Variant.Outlined);
        builder.AddComponentParameter(5, "Color", Color.Primary);
        builder.AddAttribute(6, "ChildContent", (RenderFragment)(content => RenderIconWithText(content, DrasalixIcons.Add, _localizer["Entry"].Value, null)));
        builder.CloseComponent();

        builder.OpenComponent<MudButton>(7);
        builder.AddComponentParameter(8, "Href", (string)_clientUrls.JournalActiveRowsPage(journal.Id));
        builder.AddComponentParameter(9, "Disabled", CheckJournalIsLockedOrDoesNotHaveActiveVersion(journal));
        builder.AddComponentParameter(10, "Class", "ml-1");
        builder.AddComponentParameter(11, "Size", Size.Small);
        builder.AddComponentParameter(12, "Variant", Variant.Outlined);
        builder.AddComponentParameter(13, "Color", Color.Default);
        builder.AddAttribute(14, "ChildContent", (RenderFragment)(content => RenderIconWithText(content, DrasalixIcons.Entries, _localizer["Entries"].Value, "ml-1")));
        builder.CloseComponent();
    }

    private void RenderDepartment(RenderTreeBuilder builder, JournalResponse journal)
    {
        builder.OpenComponent<MudText>(0);
        // This reads AggregatedData without a null check, while GetLockOperationDialogContent uses
        // "?.". The table expects AggregatedData to be filled for every row.
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(content => content.AddContent(0, journal.AggregatedData.DepartmentName)));
        builder.CloseComponent();
    }

    private void RenderIsLocked(RenderTreeBuilder builder, JournalResponse journal)
    {
        // "Yes" and "No" serve as localizer keys, so the cell shows their translated text.
        var journalIsLocked = journal.IsLocked ? "Yes" : "No";

        builder.OpenComponent<MudText>(0);
        builder.AddComponentParameter(1, "Class", "ml-1");
        builder.AddAttribute(2, "ChildContent", (RenderFragment)(content => content.AddContent(0, _localizer[journalIsLocked].Value)));
        builder.CloseComponent();
    }

    private void RenderJournalActions(RenderTreeBuilder builder, JournalResponse journal)
    {
        builder.OpenComponent<MudTooltip>(0);
        builder.AddComponentParameter(1, "Text", _localizer["Get QR-Code for adding new entries"].Value);
        builder.AddAttribute(2, "ChildContent", (RenderFragment)(content =>
        {
            content.OpenComponent<MudIconButton>(0);
            // The QR code button is disabled while the journal is locked; the tooltip around it is
            // still rendered.
            content.AddComponentParameter(1, "Disabled", journal.IsLocked);
            content.AddComponentParameter(2, "Size", Size.Small);
            content.AddComponentParameter(3, "Variant", Variant.Outlined);
            content.AddComponentParameter(4, "Class", "mr-1");
            content.AddComponentParameter(5, "Icon", DrasalixIcons.QRCode);
            content.AddComponentParameter(6, "Color", Color.Default);
            content.AddComponentParameter(7, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OpenQrCodeDialog(journal)));
            content.CloseComponent();
        }));
        builder.CloseComponent();

        builder.OpenComponent<AuthorizeView>(3);
        // AuthorizeView renders its child content only for users who meet this policy, so users
        // without it see no lock or unlock button.
        builder.AddComponentParameter(4, "Policy", "Permissions.Journals.Edit");
        builder.AddAttribute(5, "ChildContent", (RenderFragment<AuthenticationState>)(lockUnlockJournalAuthorizeViewContext => content =>
        {
            // Only one button is rendered per row: an unlocked journal offers Lock, and a locked
            // one offers Unlock.
            if (!journal.IsLocked)
            {
                RenderLockOperationButton(content, _localizer["Lock Journal"].Value, DrasalixIcons.Lock, () => ShowLockJournalDialog(journal));
            }
            else
            {
                RenderLockOperationButton(content, _localizer["Unlock Journal"].Value, DrasalixIcons.Unlock, () => ShowUnlockJournalDialog(journal));
            }
        }));
        builder.CloseComponent();

        builder.OpenComponent<AuthorizeView>(6);
        builder.AddComponentParameter(7, "Policy", "Permissions.Journals.Delete");
        builder.AddAttribute(8, "ChildContent", (RenderFragment<AuthenticationState>)(deleteJournalAuthorizeViewContext => content =>
        {
            content.OpenComponent<MudTooltip>(0);
            content.AddComponentParameter(1, "Text", _localizer["Delete Journal"].Value);
            content.AddAttribute(2, "ChildContent", (RenderFragment)(tooltipContent =>
            {
                tooltipContent.OpenComponent<MudIconButton>(0);
                tooltipContent.AddComponentParameter(1, "Href", (string)_clientUrls.DeleteJournalPage(journal.Id));
                // DeletableJournal comes from the server response. The button navigates to the
                // delete page instead of opening a dialog.
                tooltipContent.AddComponentParameter(2, "Disabled", !journal.DeletableJournal);
                tooltipContent.AddComponentParameter(3, "Size", Size.Small);
                tooltipContent.AddComponentParameter(4, "Variant", Variant.Outlined);
                tooltipContent.AddComponentParameter(5, "Class", "mr-1");
                tooltipContent.AddComponentParameter(6, "Icon", DrasalixIcons.Delete);
                tooltipContent.AddComponentParameter(7, "Color", Color.Error);
                tooltipContent.CloseComponent();
            }));
            content.CloseComponent();
        }));
        builder.CloseComponent();

        builder.OpenComponent<MudButton>(9);
        builder.AddComponentParameter(10, "Href", (string)_clientUrls.JournalVersionsPage(journal.Id));
        builder.AddComponentParameter(11, "Size", Size.Small);
        builder.AddComponentParameter(12, "Variant", Variant.Outlined);
        builder.AddComponentParameter(13, "Color", Color.Primary);
        builder.AddAttribute(14, "ChildContent", (RenderFragment)(content => RenderIconWithText(content, DrasalixIcons.Versions, _localizer["Versions"].Value, "ml-1")));
        builder.CloseComponent();
    }

    /// <summary>
    /// Shared by Lock and Unlock, which differ only in tooltip, icon and the dialog task that runs
    /// on click.
    /// </summary>
    private void RenderLockOperationButton(RenderTreeBuilder builder, string tooltip, string icon, Func<Task> onClick)
    {
        builder.OpenComponent<MudTooltip>(0);
        builder.AddComponentParameter(1, "Text", tooltip);
        builder.AddAttribute(2, "ChildContent", (RenderFragment)(content =>
        {
            content.OpenComponent<MudIconButton>(0);
            content.AddComponentParameter(1, "Size", Size.Small);
            content.AddComponentParameter(2, "Variant", Variant.Outlined);
            content.AddComponentParameter(3, "Class", "mr-1");
            content.AddComponentParameter(4, "Icon", icon);
            content.AddComponentParameter(5, "Color", Color.Default);
            // The callback is bound to this component, so Blazor awaits the returned task and then
            // re-renders this component.
            content.AddComponentParameter(6, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, onClick));
            content.CloseComponent();
        }));
        builder.CloseComponent();
    }

    private static void RenderIconWithText(RenderTreeBuilder builder, string icon, string text, string textClass)
    {
        builder.OpenComponent<MudIcon>(0);
        builder.AddComponentParameter(1, "Icon", icon);
        builder.CloseComponent();

        builder.OpenComponent<MudText>(2);
        // Skipping sequence 3 when no class is given is valid. Sequence numbers only need to be
        // fixed in the code, not consecutive at run time.
        if (textClass != null)
        {
            builder.AddComponentParameter(3, "Class", textClass);
        }
        builder.AddAttribute(4, "ChildContent", (RenderFragment)(content => content.AddContent(0, text)));
        builder.CloseComponent();
    }

    /// <summary>
    /// The result is true when the journal is locked or has no active version. For example,
    /// IsLocked false with HasActiveVersion false gives true, so the entry buttons are disabled.
    /// </summary>
    private bool CheckJournalIsLockedOrDoesNotHaveActiveVersion(JournalResponse journalResponse)
        => journalResponse.IsLocked || !journalResponse.AggregatedData.HasActiveVersion;

    private async Task OpenQrCodeDialog(JournalResponse journal)
    {
        // Only awaits the dialog; its result is not used here.
        await JournalQrCodeDialog.Create(_dialogService, journal);
    }

    private async Task ShowLockJournalDialog(JournalResponse journal)
    {
        // The same word serves three purposes: it fills {0} of the title and content as is, it is
        // lowercased for the closing question, and it is the localizer key for the confirm button
        // text.
        var operation = "Lock";

        var title = GetLockOperationDialogTitle(journal, operation);
        var content = GetLockOperationDialogContent(journal, operation);

        // A true result means the user confirmed; any other outcome leaves the journal untouched
        // and raises no event.
        var result = await ConfirmDialog.Create(_dialogService, title, content, Color.Success, _localizer[operation]);

        if (result)
        {
            // The handler gets the same JournalResponse instance the row was rendered from.
            await OnLock.InvokeAsync(journal);
        }
    }

    private async Task ShowUnlockJournalDialog(JournalResponse journal)
    {
        // Works like ShowLockJournalDialog but with the "Unlock" wording and the OnUnlock
        // callback.
        var operation = "Unlock";

        var title = GetLockOperationDialogTitle(journal, operation);
        var content = GetLockOperationDialogContent(journal, operation);

        var result = await ConfirmDialog.Create(_dialogService, title, content, Color.Success, _localizer[operation]);

        if (result)
        {
            await OnUnlock.InvokeAsync(journal);
        }
    }

    /// <summary>
    /// The localizer formats the translated pattern with the arguments. For operation "Lock" and
    /// name N, the title is "Lock Journal 'N'".
    /// </summary>
    private string GetLockOperationDialogTitle(JournalResponse journal, string operation)
        => _localizer["{0} Journal '{1}'", operation, journal.Name];

    private string GetLockOperationDialogContent(JournalResponse journal, string operation)
        => _localizer["{0} journal of department '{1}', with name '{2}' and QmCode '{3}'. Are you sure to {4}?",
                      operation, journal.AggregatedData?.DepartmentName, journal.Name, journal.QMCode, operation.ToLower()];

    private void OnRowRender(GridRowRenderEventArgs gridRowRenderEventArgs)
    {
        // Checking Any first skips the per-row cast and lookup while nothing is highlighted.
        if (_highlightRows.Any())
        {
            // Items that are not a JournalResponse become null and are never highlighted.
            var item = gridRowRenderEventArgs.Item as JournalResponse;

            if (item != null && _highlightRows.Contains(item.Id))
            {
                gridRowRenderEventArgs.Class = "highlight";
            }
        }
    }

    /// <summary>
    /// Rebind makes the grid process Journals again. Call this only after the component has
    /// rendered, when the grid reference is set.
    /// </summary>
    public void RefreshGrid() => _telerikGridRef.Rebind();

    /// <summary>
    /// The list allows duplicates, so adding an id twice needs two RemoveHighlightRow calls to
    /// clear it.
    /// </summary>
    public void AddHighlightRow(Guid journalId) => _highlightRows.Add(journalId);

    /// <summary>
    /// List.Remove drops only the first matching id and does nothing if the id is absent.
    /// </summary>
    public void RemoveHighlightRow(Guid journalId) => _highlightRows.Remove(journalId);

    /// <summary>
    /// Like Add and Remove, this does not re-render by itself. Rows keep their current class until
    /// they render again.
    /// </summary>
    public void ClearHighlightRows() => _highlightRows.Clear();
}
