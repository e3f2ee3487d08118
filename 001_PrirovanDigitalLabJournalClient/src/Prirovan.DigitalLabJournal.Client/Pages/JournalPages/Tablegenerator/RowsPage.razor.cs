/*
 * Blazor page that loads a journal, then either a specific version or the journal's latest active
 * version, then that version's rows created within the last three months, and renders a header
 * plus a row table or a single error alert. OnInitializedAsync fills the fields that
 * BuildRenderTree reads, and nothing is drawn until it finishes. Header callbacks navigate to the
 * add-row page or re-fetch rows using the header-bound creation date, and table callbacks open the
 * edit page. Screen-size changes re-render the page to switch between the small and full tables,
 * until Dispose detaches the handler.
 */
using System.Collections.Generic;
using System;
using System.Threading.Tasks;
using Prirovan.DigitalLabJournal.Application.JournalRows;
using Prirovan.DigitalLabJournal.Application.JournalVersions;
using Prirovan.DigitalLabJournal.Application.Journals;
using Prirovan.DigitalLabJournal.Application.Common.Contracts.Infrastructure.DateAndTime;
using Prirovan.DigitalLabJournal.Client.Components;
using Prirovan.DigitalLabJournal.Client.Infrastructure.JournalRows;
using Prirovan.DigitalLabJournal.Client.Infrastructure.JournalVersions;
using Prirovan.DigitalLabJournal.Client.Infrastructure.Journals;
using Prirovan.DigitalLabJournal.Client.Layouts;
using Prirovan.DigitalLabJournal.Client.Pages.JournalPages.Tablegenerator.Components;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using MudBlazor;
using Prirovan.DigitalLabJournal.Client.Contracts.Services;
using Prirovan.DigitalLabJournal.Client.Helpers;
using Prirovan.DigitalLabJournal.Client.Services;
using Prirovan.DigitalLabJournal.Client.Contracts.Managers;

namespace Prirovan.DigitalLabJournal.Client.Pages.JournalPages.Tablegenerator;

/// <summary>
/// Both policies must pass. The second route carries no version id, so JournalVersionId stays
/// Guid.Empty and the page falls back to the latest active version.
/// </summary>
[Authorize(Policy = "Permissions.Rows")]
[Authorize(Policy = "Permissions.Rows.View")]
[Route("/journals/{JournalId:guid}/versions/{JournalVersionId:guid}/rows")]
[Route("/journals/{JournalId:guid}/versions/active/rows")]
public class RowsPage : CancelableComponent
{
    [Inject] private IDateTimeOffsetProvider _utcDateTimeProvider { get; set; } = default!;
    [Inject] private JournalRowsManager _journalRowsManager { get; set; } = default!;
    [Inject] private JournalVersionsManager _journalVersionsManager { get; set; } = default!;
    [Inject] private JournalsManager _journalsManager { get; set; } = default!;
    [Inject] private IStringLocalizer<RowsPage> _localizer { get; set; } = default!;
    [Inject] private NavigationHistory _navigationHistory { get; set; } = default!;
    [Inject] private NavigationManager _navigationManager { get; set; } = default!;
    [Inject] private ISnackbar _snackbar { get; set; } = default!;
    [Inject] private IDialogService _dialogService { get; set; } = default!;
    [Inject] private IBreadcrumbService _breadcrumbService { get; set; } = default!;
    [Inject] private ClientNavigationUrls _clientUrls { get; set; } = default!;
    [Inject] private IAppStateManager _appStateManager { get; set; } = default!;

    /// <summary>
    /// Starts empty rather than null so the tables have a list even if loading stops before the
    /// rows are fetched.
    /// </summary>
    private List<JournalRowResponse> _journalRows = new();

    private JournalResponse? _journal;

    private JournalVersionResponse? _journalVersion;
    /// <summary>
    /// Only filled on the active-version route, so at most one of the two version fields is set,
    /// and later code picks it with the null-coalescing operator.
    /// </summary>
    private JournalVersionResponse? _activeVersion;
    /// <summary>
    /// Lower bound on row creation time. The header edits it, but rows are only re-fetched when the
    /// header fires OnApplyDate.
    /// </summary>
    private DateTimeOffset? _createdAfter;

    /// <summary>
    /// Set in a finally block, so every early return in initialization still ends with the page
    /// rendering its error alert.
    /// </summary>
    private bool _isInitialized;

    /// <summary>
    /// Captured only in the full-screen branch, so it stays null on small screens and the refresh
    /// skips RefreshGrid there.
    /// </summary>
    private RowsTable? _rowsTableRef;

    [Parameter]
    public Guid JournalId { get; set; }

    [Parameter]
    public Guid JournalVersionId { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // While initialization is still awaiting, _journal is null, and without this guard the
        // journal error alert would flash.
        if (!_isInitialized)
        {
            return;
        }

        // Covers both an empty JournalId and a journal that could not be fetched.
        if (_journal == null)
        {
            // Sequence numbers are fixed and distinct across all branches because the renderer
            // uses them to match frames between renders, so any added frame needs a new unused
            // number.
            builder.OpenComponent<MudAlert>(0);
            builder.AddComponentParameter(1, "Severity", Severity.Error);
            builder.AddAttribute(2, "ChildContent", new RenderFragment(content =>
                content.AddContent(3, _localizer["Journal could not be loaded. Please contact support."].Value)));
            builder.CloseComponent();
            return;
        }

        // A version id came from the route, but that version could not be loaded.
        if (JournalVersionId != Guid.Empty && _journalVersion == null)
        {
            builder.OpenComponent<MudAlert>(4);
            builder.AddComponentParameter(5, "Severity", Severity.Error);
            builder.AddAttribute(6, "ChildContent", new RenderFragment(content =>
                content.AddContent(7, _localizer["Journal-Version could not be loaded. Please contact support."].Value)));
            builder.CloseComponent();
            return;
        }

        // Active-version route, but the journal has no active version.
        if (JournalVersionId == Guid.Empty && _activeVersion == null)
        {
            builder.OpenComponent<MudAlert>(8);
            builder.AddComponentParameter(9, "Severity", Severity.Error);
            builder.AddAttribute(10, "ChildContent", new RenderFragment(content =>
                content.AddContent(11, _localizer["Journal '{0}' has no active version.", _journal.Name].Value)));
            builder.CloseComponent();
            return;
        }

        builder.OpenComponent<PageTitle>(12);
        builder.AddAttribute(13, "ChildContent", new RenderFragment(content =>
            content.AddContent(14, _localizer["Journal '{0}' in Version '{1}'", _journal?.QMCode!, _journalVersion?.VersionIndexString ?? _activeVersion!.VersionIndexString].Value)));
        builder.CloseComponent();

        builder.OpenComponent<RowsHeader>(15);
        builder.AddComponentParameter(16, "Journal", _journal);
        builder.AddComponentParameter(17, "JournalVersion", _journalVersion ?? _activeVersion);
        builder.AddComponentParameter(18, "OnAdd", EventCallback.Factory.Create<JournalResponse>(this, new Action<JournalResponse>(HandleOnAdd)));
        builder.AddComponentParameter(19, "OnApplyDate", EventCallback.Factory.Create(this, new Func<Task>(HandleOnRefresh)));
        builder.AddComponentParameter(20, "CreatedAfter", _createdAfter);
        // Creating the callback with this page as receiver re-renders the page after the lambda,
        // so the header gets the new value back without fetching rows.
        builder.AddComponentParameter(21, "CreatedAfterChanged", EventCallback.Factory.Create<DateTimeOffset?>(this, new Action<DateTimeOffset?>(value =>
        {
            _createdAfter = value;
        })));
        builder.CloseComponent();

        // The small table gets its own pager and no component reference. Returning here skips the
        // full table.
        if (_appStateManager.IsSmallScreen)
        {
            builder.OpenComponent<SmallRowsTable>(22);
            builder.AddComponentParameter(23, "JournalVersion", _journalVersion ?? _activeVersion);
            builder.AddComponentParameter(24, "JournalRows", _journalRows);
            builder.AddComponentParameter(25, "OnEditRow", EventCallback.Factory.Create<Guid>(this, new Action<Guid>(HandleOnEditRow)));
            builder.AddComponentParameter(26, "ShowActionColumn", true);
            builder.AddComponentParameter(27, "ShowPager", true);
            builder.CloseComponent();
            return;
        }

        builder.OpenComponent<RowsTable>(28);
        builder.AddComponentParameter(29, "JournalVersion", _journalVersion ?? _activeVersion);
        builder.AddComponentParameter(30, "JournalRows", _journalRows);
        builder.AddComponentParameter(31, "OnEditRow", EventCallback.Factory.Create<Guid>(this, new Action<Guid>(HandleOnEditRow)));
        builder.AddComponentParameter(32, "ShowActionColumn", true);
        // Keeps a handle so HandleOnRefresh can ask the grid to reload.
        builder.AddComponentReferenceCapture(33, value => _rowsTableRef = (RowsTable)value);
        builder.CloseComponent();
    }

    protected override async Task OnInitializedAsync()
    {
        await base.OnInitializedAsync();
        try
        {
            // Leaves _journal null, which makes the render show the journal error alert.
            if (JournalId == Guid.Empty)
            {
                return;
            }

            _journal = await _journalsManager.Get(JournalId, CancellationToken);

            if (_journal == null)
            {
                return;
            }

            // Subscribed only after the journal loads. Removing a handler that was never added is
            // harmless in Dispose.
            _appStateManager.IsSmallScreenChanged += OnIsSmallScreenChanged;

            // Breadcrumbs are built step by step but only applied after the rows load, so any
            // early return leaves the breadcrumbs unchanged.
            List<BreadcrumbItem> breadcrumbs = new()
            {
                new(_localizer["Journals"], _clientUrls.JournalListPage(), disabled: false, icon: DrasalixIcons.Journal),
            };

            breadcrumbs.Add(new BreadcrumbItem(_journal.Name, _clientUrls.JournalVersionsPage(JournalId), disabled: false, icon: DrasalixIcons.Journal));

            if (JournalVersionId != Guid.Empty)
            {
                // On failure this returns with _journalVersion null, which selects the version
                // error alert.
                _journalVersion = await _journalVersionsManager.Get(JournalId, JournalVersionId, CancellationToken);

                if (_journalVersion == null)
                {
                    return;
                }

                breadcrumbs.Add(new BreadcrumbItem(_localizer["Version {0}", _journalVersion.VersionIndexString],
                    _clientUrls.JournalRowsPage(_journal.Id, _journalVersion.Id), disabled: false, icon: DrasalixIcons.Versions));
            }
            else
            {
                // On failure this returns with _activeVersion null, which selects the "no active
                // version" alert.
                _activeVersion = await _journalVersionsManager.GetLatestActiveVersion(JournalId, CancellationToken);

                if (_activeVersion == null)
                {
                    return;
                }

                breadcrumbs.Add(new BreadcrumbItem(_localizer["Version {0}", _activeVersion.VersionIndexString],
                    _clientUrls.JournalRowsPage(_journal.Id, _activeVersion.Id), disabled: false, icon: DrasalixIcons.Versions));
            }

            // Three months before the provider's current time. AddMonths clamps the day, so going
            // from day 31 back into a 30-day month lands on day 30.
            _createdAfter = _utcDateTimeProvider.GetNow().AddMonths(-3);

            // Reaching this line means one of the two version branches succeeded, so the fallback
            // to _activeVersion is non-null here.
            var rows = await _journalRowsManager.GetAll(_journal.Id, _journalVersion?.Id ?? _activeVersion!.Id, _createdAfter, CancellationToken);
            _journalRows = rows!;

            // add breadcrumbs
            _breadcrumbService.SetBreadcrumbItems(breadcrumbs);
        }
        finally
        {
            _isInitialized = true;
        }
    }

    private void HandleOnAdd(JournalResponse context)
    {
        // Uses the journal id passed back by the header, not the page's route parameter.
        _navigationManager.NavigateTo(_clientUrls.AddRowPage(context.Id));
    }

    private async Task HandleOnRefresh()
    {
        // Runs only after initialization has rendered the header, so _journal and one version
        // field are set. It uses the current _createdAfter, which the header may have changed.
        var rows = await _journalRowsManager.GetAll(_journal!.Id, _journalVersion?.Id ?? _activeVersion!.Id, _createdAfter, CancellationToken);
        _journalRows = rows!;
        // Replacing the list alone may not be picked up by the full grid, so it is told to
        // refresh. The small table gets the new list when the page re-renders after this callback.
        _rowsTableRef?.RefreshGrid();
    }

    private void HandleOnEditRow(Guid rowId)
    {
        // Rows reported with an empty id are ignored rather than opened with an invalid edit URL.
        if (rowId != Guid.Empty)
        {
            var url = _clientUrls.EditRowPage(_journal!.Id, _journalVersion?.Id ?? _activeVersion!.Id, rowId);
            _navigationManager.NavigateTo(url);
        }
    }

    private void OnIsSmallScreenChanged(object? obj, EventArgs nav)
    {
        // Re-renders so BuildRenderTree picks the table that matches the new screen size.
        StateHasChanged();
    }

    public override void Dispose()
    {
        // Detaches before base disposal, so the app-state manager no longer holds this page and no
        // longer re-renders it.
        _appStateManager.IsSmallScreenChanged -= OnIsSmallScreenChanged;
        base.Dispose();
    }
}
