/*
 * Shows the edit form for one journal row addressed by journal, version and row GUIDs in the URL.
 * Initialization loads the journal, then the latest active version, then the row, and stops at the
 * first missing piece. Along the way it raises a flag when the URL version is not the active one
 * or when the row is not editable. BuildRenderTree walks the same fields in the same order to pick
 * one alert or the form. A valid submit sends the edit to the row manager. Depending on the
 * version's RedirectAfterAddRow, the page then navigates to the rows list or keeps the response to
 * show a table of edited values under the form.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using MudBlazor;
using Prirovan.DigitalLabJournal.Application.JournalRows;
using Prirovan.DigitalLabJournal.Application.JournalRows.AddJournalRow;
using Prirovan.DigitalLabJournal.Application.JournalRows.EditJournalRow;
using Prirovan.DigitalLabJournal.Application.Journals;
using Prirovan.DigitalLabJournal.Application.JournalVersions;
using Prirovan.DigitalLabJournal.Client.Components;
using Prirovan.DigitalLabJournal.Client.Contracts.Managers;
using Prirovan.DigitalLabJournal.Client.Contracts.Services;
using Prirovan.DigitalLabJournal.Client.Helpers;
using Prirovan.DigitalLabJournal.Client.Infrastructure.Journals;
using Prirovan.DigitalLabJournal.Client.Infrastructure.JournalRows;
using Prirovan.DigitalLabJournal.Client.Infrastructure.JournalVersions;
using Prirovan.DigitalLabJournal.Client.Layouts;
using Prirovan.DigitalLabJournal.Client.Pages.JournalPages.Formgenerator.Components;
using Prirovan.DigitalLabJournal.Client.Services;

namespace Prirovan.DigitalLabJournal.Client.Pages.JournalPages.Formgenerator;

/// <summary>
/// Both Authorize attributes apply, so a user must satisfy both policies to open the page.
/// </summary>
[Authorize(Policy = "Permissions.Rows")]
[Authorize(Policy = "Permissions.Rows.Edit")]
[Route($"/journals/{{{nameof(JournalId)}:guid}}/versions/{{{nameof(VersionId)}:guid}}/rows/{{{nameof(RowId)}:guid}}/edit")]
public class EditRowPage : CancelableComponent
{
    [Inject] private JournalRowsManager _journalRowsManager { get; set; } = default!;
    [Inject] private JournalVersionsManager _journalVersionsManager { get; set; } = default!;
    [Inject] private JournalsManager _journalsManager { get; set; } = default!;
    [Inject] private IStringLocalizer<EditRowPage> _localizer { get; set; } = default!;
    [Inject] private NavigationHistory _navigationHistory { get; set; } = default!;
    [Inject] private NavigationManager _navigationManager { get; set; } = default!;
    [Inject] private ISnackbar _snackbar { get; set; } = default!;
    [Inject] private IDialogService _dialogService { get; set; } = default!;
    [Inject] private IBreadcrumbService _breadcrumbService { get; set; } = default!;
    [Inject] private ClientNavigationUrls _clientUrls { get; set; } = default!;
    [Inject] private IAppStateManager _appStateManager { get; set; } = default!;

    [Parameter] public Guid JournalId { get; set; } = default!;

    [Parameter] public Guid VersionId { get; set; } = default!;

    [Parameter] public Guid RowId { get; set; } = default!;

    /// <summary>
    /// These three stay null when initialization returns early, and the render checks rely on
    /// exactly that.
    /// </summary>
    private JournalResponse _journal = default!;
    private JournalVersionResponse _activeVersion = default!;
    private JournalRowResponse _journalRow = default!;
    /// <summary>
    /// Starts as an empty response, so the Values.Any() check in BuildRenderTree is safe before any
    /// save.
    /// </summary>
    private EditedJournalRowResponse _latestEditedRow = new();

    // For loading purpose.
    private bool _isInitialized;

    /// <summary>
    /// Set once before loading begins, and shown both for a version mismatch and for a row that is
    /// not editable.
    /// </summary>
    private string _editNotAllowedErrorMessage = default!;
    private bool _showActiveVersionError = false;
    private bool _showEditRowError = false;

    // Reference to EditRowForm component
    private EditRowForm? _editRowFormRef;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        if (!_isInitialized) return;

        if (_journal is null)
        {
            builder.OpenComponent<MudAlert>(0);
            builder.AddComponentParameter(1, "Severity", Severity.Error);
            builder.AddComponentParameter(2, "ChildContent", (RenderFragment)(content =>
                content.AddContent(3, _localizer["Journal could not be loaded. Please contact support."].Value)));
            builder.CloseComponent();
        }

        if (_journal is not null && _activeVersion is null)
        {
            builder.OpenComponent<MudAlert>(4);
            builder.AddComponentParameter(5, "Severity", Severity.Error);
            builder.AddComponentParameter(6, "ChildContent", (RenderFragment)(content =>
                content.AddContent(7, _localizer["Journal '{0}' has no active version.", _journal.Name].Value)));
            builder.CloseComponent();
        }

        // Past this point both journal and version are known to be non-null, so later branches may
        // dereference them.
        if (_journal is null || _activeVersion is null) return;

        // This must come before the row-null check: on a version mismatch the row is never
        // fetched, and checking the row first would show the wrong "could not be loaded" alert.
        if (_showActiveVersionError)
        {
            builder.OpenComponent<MudAlert>(8);
            builder.AddComponentParameter(9, "Severity", Severity.Error);
            builder.AddComponentParameter(10, "ChildContent", (RenderFragment)(content =>
                content.AddContent(11, _editNotAllowedErrorMessage)));
            builder.CloseComponent();
            return;
        }

        if (_journalRow is null)
        {
            builder.OpenComponent<MudAlert>(12);
            builder.AddComponentParameter(13, "Severity", Severity.Error);
            builder.AddComponentParameter(14, "ChildContent", (RenderFragment)(content =>
                content.AddContent(15, _localizer["Journal row could not be loaded. Please contact support."].Value)));
            builder.CloseComponent();
            return;
        }

        // The row loaded but its Editable flag was false.
        if (_showEditRowError)
        {
            builder.OpenComponent<MudAlert>(16);
            builder.AddComponentParameter(17, "Severity", Severity.Error);
            builder.AddComponentParameter(18, "ChildContent", (RenderFragment)(content =>
            {
                content.AddMarkupContent(19, "Test: ");
                content.AddContent(20, _editNotAllowedErrorMessage);
            }));
            builder.CloseComponent();
            return;
        }

        builder.OpenComponent<PageTitle>(21);
        builder.AddComponentParameter(22, "ChildContent", (RenderFragment)(content =>
            content.AddContent(23, _localizer["Edit last row of Journal '{0}' in Version '{1}'", _journal.QMCode,
                _activeVersion.VersionIndexString].Value)));
        builder.CloseComponent();

        builder.OpenComponent<EditRowHeader>(24);
        builder.AddComponentParameter(25, "Journal", _journal);
        builder.AddComponentParameter(26, "JournalVersion", _activeVersion);
        builder.CloseComponent();

        builder.OpenComponent<MudContainer>(27);
        builder.AddComponentParameter(28, "MaxWidth", MaxWidth.Small);
        builder.AddComponentParameter(29, "ChildContent", (RenderFragment)(content =>
        {
            content.OpenComponent<EditRowForm>(30);
            content.AddComponentParameter(31, "JournalId", JournalId);
            content.AddComponentParameter(32, "ActiveVersion", _activeVersion);
            content.AddComponentParameter(33, "JournalRow", _journalRow);
            content.AddComponentParameter(34, "OnValidSubmit",
                EventCallback.Factory.Create<EditJournalRowApiRequest>(this, OnValidSubmitHandler));
            content.AddComponentReferenceCapture(35, value => _editRowFormRef = (EditRowForm)value);
            content.CloseComponent();
        }));
        builder.CloseComponent();

        // The table appears only after a save that did not redirect and returned at least one
        // changed value.
        if (_latestEditedRow.Values.Any())
        {
            builder.OpenComponent<MudText>(36);
            builder.AddComponentParameter(37, "Typo", Typo.h3);
            builder.AddComponentParameter(38, "ChildContent", (RenderFragment)(content =>
                content.AddContent(39, _localizer["Edited Values"].Value)));
            builder.CloseComponent();

            builder.OpenComponent<MudTable<RowValue>>(40);
            builder.AddComponentParameter(41, "Items", _latestEditedRow.Values);
            builder.AddComponentParameter(42, "Hover", true);
            builder.AddComponentParameter(43, "Striped", true);
            builder.AddComponentParameter(44, "Dense", true);
            builder.AddComponentParameter(45, "Bordered", true);
            builder.AddComponentParameter(46, "Breakpoint", Breakpoint.Md);
            // Fixes the name column at 15% width and lets the value column take the rest.
            builder.AddComponentParameter(47, "ColGroup", (RenderFragment)(colGroup =>
                colGroup.AddMarkupContent(48, "<col style=\"width:15%\"><col>")));
            builder.AddComponentParameter(49, "HeaderContent", (RenderFragment)(header =>
            {
                header.OpenComponent<MudTh>(50);
                header.AddComponentParameter(51, "ChildContent", (RenderFragment)(cell =>
                    cell.AddContent(52, _localizer["Name"].Value)));
                header.CloseComponent();

                header.OpenComponent<MudTh>(53);
                header.AddComponentParameter(54, "ChildContent", (RenderFragment)(cell =>
                    cell.AddContent(55, _localizer["Edited value to"].Value)));
                header.CloseComponent();
            }));
            // The template is invoked once per RowValue in Items, with context being that item;
            // DataLabel supplies the cell label used when the table collapses below the Md
            // breakpoint.
            builder.AddComponentParameter(56, "RowTemplate", (RenderFragment<RowValue>)(context => row =>
            {
                row.OpenComponent<MudTd>(57);
                row.AddComponentParameter(58, "DataLabel", _localizer["Name"].Value);
                row.AddComponentParameter(59, "ChildContent", (RenderFragment)(cell =>
                    cell.AddContent(60, context.ColumnName)));
                row.CloseComponent();

                row.OpenComponent<MudTd>(61);
                row.AddComponentParameter(62, "DataLabel", _localizer["Edited value to"].Value);
                row.AddComponentParameter(63, "ChildContent", (RenderFragment)(cell =>
                    cell.AddContent(64, context.Value)));
                row.CloseComponent();
            }));
            builder.CloseComponent();
        }
    }

    protected override async Task OnInitializedAsync()
    {
        await base.OnInitializedAsync();
        try
        {
            // Localized up front so the message exists whichever branch InitializeToEditRow ends
            // in.
            _editNotAllowedErrorMessage = _localizer["Only edit the last row of active Version is allowed"];

            await InitializeToEditRow();
        }
        finally
        {
            _isInitialized = true;
        }
    }

    /// <summary>
    /// Each await is followed by a null check that returns early, and each success appends a
    /// breadcrumb. Breadcrumbs are published only when journal, version and row all load, the
    /// version matches and the row is editable.
    /// </summary>
    private async Task InitializeToEditRow()
    {
        // Start building the breadcrumbs
        List<BreadcrumbItem> breadcrumbs = new()
        {
            new BreadcrumbItem(_localizer["Journals"], href: _clientUrls.JournalListPage(),
                icon: DrasalixIcons.Journal)
        };

        _journal = await _journalsManager.Get(JournalId, CancellationToken);
        if (_journal is null) return;

        breadcrumbs.Add(new BreadcrumbItem(_journal.Name, href: _clientUrls.JournalVersionsPage(JournalId),
            icon: DrasalixIcons.Journal));

        _activeVersion = await _journalVersionsManager.GetLatestActiveVersion(JournalId, CancellationToken);
        if (_activeVersion is null) return;

        breadcrumbs.Add(new BreadcrumbItem(_localizer["Version {0}", _activeVersion.VersionIndexString],
            href: _clientUrls.JournalRowsPage(JournalId, _activeVersion.Id), icon: DrasalixIcons.Versions));


        // Compares the URL version with the latest active one; opening a row under an older
        // version sets the flag and skips fetching the row.
        if (!_activeVersion.Id.Equals(VersionId))
        {
            _showActiveVersionError = true;
            return;
        }

        _journalRow = await _journalRowsManager.Get(JournalId, VersionId, RowId, CancellationToken);
        if (_journalRow is null) return;

        if (!_journalRow.Editable)
        {
            _showEditRowError = true;
            return;
        }

        breadcrumbs.Add(new BreadcrumbItem(_localizer["Row"], href: _clientUrls.JournalRowsPage(JournalId,
            _activeVersion.Id), icon: DrasalixIcons.Versions));
        // The final crumb has no href and is disabled, marking the current page.
        breadcrumbs.Add(new BreadcrumbItem(_localizer["Edit"], href: null, disabled: true, icon: DrasalixIcons.Entries));

        // Every early return above skips this call, so on any error path this page leaves the
        // breadcrumb bar as it was.
        _breadcrumbService.SetBreadcrumbItems(breadcrumbs);
    }


    /// <summary>
    /// A null response from Edit falls through with no snackbar, no navigation and no state change.
    /// </summary>
    private async Task OnValidSubmitHandler(EditJournalRowApiRequest editRow)
    {
        EditedJournalRowResponse? response = await _journalRowsManager.Edit(JournalId, VersionId,
            RowId, editRow, CancellationToken);

        if (response is not null)
        {
            // An empty Values list means the server reported no changed columns, which gives a
            // warning instead of a success message.
            if (response.Values.Any())
            {
                _snackbar.Add(_localizer["Entry has been updated successfully"], Severity.Success,
                    options => { options.CloseAfterNavigation = true; });
            }
            else
            {
                _snackbar.Add(_localizer["No columns have been changed"], Severity.Warning,
                    options => { options.CloseAfterNavigation = true; });
            }

            // The version's RedirectAfterAddRow setting also governs edits; the navigation carries
            // "IgnoreConfirmation" as history entry state.
            if (_activeVersion.RedirectAfterAddRow)
            {
                _navigationManager.NavigateTo(_clientUrls.JournalRowsPage(JournalId, _activeVersion.Id),
                    new NavigationOptions() { HistoryEntryState = "IgnoreConfirmation" });
            }
            else
            {
                // Keeping the response makes the edited-values table render once the handler
                // completes and the page re-renders.
                _latestEditedRow = response;
                //Set IsTouched after Save
                _editRowFormRef?.DisableIsTouched();
            }
        }
    }
}
