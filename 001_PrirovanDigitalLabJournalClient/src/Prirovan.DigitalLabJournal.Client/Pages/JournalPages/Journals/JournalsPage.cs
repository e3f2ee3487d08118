/*
 * Lists lab journals filtered by status, department and group, with the filters kept in the page's
 * query string. A filter change from the header navigates to a new URL. The router then sets the
 * query-bound properties, and OnParametersSetAsync turns them into filter objects and fetches the
 * list through the journals manager. The page renders either the compact or the wide table
 * depending on screen size. Lock and unlock clicks from either table go to UpdateJournalStatus,
 * which sends the change and then adjusts row highlighting on the wide table.
 */
#pragma warning disable CA1506 // Avoid excessive class coupling
#pragma warning disable S107 // Methods should not have too many parameters

using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using MudBlazor;
using Prirovan.DigitalLabJournal.Application.Departments;
using Prirovan.DigitalLabJournal.Application.Groups;
using Prirovan.DigitalLabJournal.Application.Journals;
using Prirovan.DigitalLabJournal.Client.Components;
using Prirovan.DigitalLabJournal.Client.Contracts.Managers;
using Prirovan.DigitalLabJournal.Client.Contracts.Services;
using Prirovan.DigitalLabJournal.Client.Helpers;
using Prirovan.DigitalLabJournal.Client.Infrastructure.Journals;
using Prirovan.DigitalLabJournal.Client.Layouts;
using Prirovan.DigitalLabJournal.Client.Pages.JournalPages.Journals.Components;
using Prirovan.DigitalLabJournal.Client.Services;
using Prirovan.DigitalLabJournal.CrossCutting.Enums;

namespace Prirovan.DigitalLabJournal.Client.Pages.JournalPages.Journals;

/// <summary>
/// Both policies must be satisfied before the page can be reached.
/// </summary>
[Authorize(Policy = "Permissions.Journals")]
[Authorize(Policy = "Permissions.Journals.View")]
[Route("/journals")]
public class JournalsPage : CancelableComponent
{
    /// <summary>
    /// Parsed filter state, rebuilt from the query properties on every parameter set; the header
    /// and each fetch read these rather than the raw strings.
    /// </summary>
    private JournalStatus? _journalStatus;
    private DepartmentResponse? _department;
    private GroupResponse? _group;
    /// <summary>
    /// Replaced wholesale by each fetch, and is default! until the first fetch completes.
    /// </summary>
    private List<JournalResponse> _journals = default!;
    private bool _isInitialized;
    /// <summary>
    /// Only the wide table's reference capture sets this, so every use goes through ?. and does
    /// nothing while it is still null.
    /// </summary>
    private JournalsTable? _journalsTableRef;

    [Inject]
    private IStringLocalizer<JournalsPage> _localizer { get; set; } = default!;

    [Inject]
    private JournalsManager _journalsManager { get; set; } = default!;

    [Inject]
    private NavigationManager _navigationManager { get; set; } = default!;

    [Inject]
    private NavigationHistory _navigationHistory { get; set; } = default!;

    [Inject]
    private ISnackbar _snackbar { get; set; } = default!;

    [Inject]
    private IDialogService _dialogService { get; set; } = default!;

    [Inject]
    private IBreadcrumbService _breadcrumbService { get; set; } = default!;

    [Inject]
    private ClientNavigationUrls _clientUrls { get; set; } = default!;

    [Inject]
    private IAppStateManager _appStateManager { get; set; } = default!;

    #region Alternated Base Implementation

    /// <summary>
    /// Sequence numbers must stay fixed per call site so the renderer can diff frames; the two
    /// table branches use distinct ranges, so switching screen size replaces the table component
    /// rather than reusing it.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        __builder.OpenComponent<PageTitle>(0);
        __builder.AddAttribute(1, "ChildContent", (RenderFragment)(titleBuilder =>
        {
            titleBuilder.AddContent(2, _localizer["Journals"].Value);
        }));
        __builder.CloseComponent();

        __builder.AddMarkupContent(3, "\r\n\r\n");

        __builder.OpenComponent<JournalsHeader>(4);
        __builder.AddComponentParameter(5, "JournalStatus", _journalStatus);
        __builder.AddComponentParameter(6, "Department", _department);
        __builder.AddComponentParameter(7, "Group", _group);
        __builder.AddComponentParameter(8, "JournalStatusChanged", EventCallback.Factory.Create<JournalStatus?>(this, JournalStatusChangedHandler));
        __builder.AddComponentParameter(9, "DepartmentChanged", EventCallback.Factory.Create<DepartmentResponse?>(this, DepartmentChangedHandler));
        __builder.AddComponentParameter(10, "GroupChanged", EventCallback.Factory.Create<GroupResponse?>(this, GroupChangedHandler));
        __builder.AddComponentParameter(11, "OnAddJournal", EventCallback.Factory.Create(this, OnAddJournalHandler));
        __builder.AddComponentParameter(12, "OnRefresh", EventCallback.Factory.Create(this, OnRefreshHandler));
        __builder.CloseComponent();

        // Re-evaluated on each render, which OnIsSmallScreenChanged triggers when the screen size
        // flips.
        if (_appStateManager.IsSmallScreen)
        {
            __builder.OpenComponent<SmallJournalsTable>(13);
            __builder.AddComponentParameter(14, "Journals", _journals);
            // The enum is fully qualified because the string property named JournalStatus would
            // otherwise be bound in this expression.
            __builder.AddComponentParameter(15, "OnLock", EventCallback.Factory.Create<JournalResponse>(this, journal => UpdateJournalStatus(journal, Prirovan.DigitalLabJournal.CrossCutting.Enums.JournalStatus.Locked)));
            __builder.AddComponentParameter(16, "OnUnlock", EventCallback.Factory.Create<JournalResponse>(this, journal => UpdateJournalStatus(journal, Prirovan.DigitalLabJournal.CrossCutting.Enums.JournalStatus.Unlocked)));
            __builder.CloseComponent();
        }
        else
        {
            __builder.OpenComponent<JournalsTable>(17);
            __builder.AddComponentParameter(18, "Journals", _journals);
            __builder.AddComponentParameter(19, "OnLock", EventCallback.Factory.Create<JournalResponse>(this, journal => UpdateJournalStatus(journal, Prirovan.DigitalLabJournal.CrossCutting.Enums.JournalStatus.Locked)));
            __builder.AddComponentParameter(20, "OnUnlock", EventCallback.Factory.Create<JournalResponse>(this, journal => UpdateJournalStatus(journal, Prirovan.DigitalLabJournal.CrossCutting.Enums.JournalStatus.Unlocked)));
            // Only the wide table is captured, so highlight changes never reach the compact table.
            __builder.AddComponentReferenceCapture(21, tableRef => _journalsTableRef = (JournalsTable)tableRef);
            __builder.CloseComponent();
        }
    }

    #endregion

    /// <summary>
    /// Bound from the query string; a missing parameter leaves the property null, which means no
    /// filter.
    /// </summary>
    [SupplyParameterFromQuery(Name = "status")]
    public string? JournalStatus { get; set; }

    [SupplyParameterFromQuery(Name = "department")]
    public string? DepartmentName { get; set; }

    [SupplyParameterFromQuery(Name = "group")]
    public string? GroupName { get; set; }

    protected override async Task OnParametersSetAsync()
    {
        // Enum.Parse is case-sensitive here and throws for a status name that isn't an enum
        // member, so a hand-edited URL such as status=locked fails.
        _journalStatus = JournalStatus is null ? null : Enum.Parse<JournalStatus>(JournalStatus);
        // Only Name is set, since the fetch and the query string use nothing else from these
        // objects.
        _department = DepartmentName is null ? null : new DepartmentResponse { Name = DepartmentName };
        _group = GroupName is null ? null : new GroupResponse { Name = GroupName };

        // A missing status filter becomes the full list of enum values, so the manager always
        // receives a non-empty status list.
        var journalStatusList = new List<JournalStatus>();
        if (_journalStatus.HasValue)
        {
            journalStatusList.Add(_journalStatus.Value);
        }
        else
        {
            journalStatusList.AddRange(Enum.GetValues(typeof(JournalStatus)).Cast<JournalStatus>());
        }

        // Highlights mark rows changed since the last load, so they are cleared before the list is
        // replaced.
        _journalsTableRef?.ClearHighlightRows();
        _journals = await _journalsManager.GetAll(journalStatusList, _group?.Name, _department?.Name, CancellationToken);

        await base.OnParametersSetAsync();
    }

    protected override async Task OnInitializedAsync()
    {
        await base.OnInitializedAsync();

        // Subscribed once here and removed in Dispose so the page stops re-rendering after it
        // leaves.
        _appStateManager.IsSmallScreenChanged += OnIsSmallScreenChanged;

        _breadcrumbService.SetBreadcrumbItems(
        [
            new BreadcrumbItem(_localizer["Journals"], _clientUrls.JournalListPage(), false, DrasalixIcons.Journal)
        ]);
    }

    private void OnAddJournalHandler()
    {
        _navigationManager.NavigateTo(_clientUrls.AddJournalPage());
    }

    /// <summary>
    /// Repeats the fetch from OnParametersSetAsync with the current filters; completing the
    /// EventCallback re-renders the page with the new list.
    /// </summary>
    private async Task OnRefreshHandler()
    {
        var journalStatusList = new List<JournalStatus>();
        if (_journalStatus.HasValue)
        {
            journalStatusList.Add(_journalStatus.Value);
        }
        else
        {
            journalStatusList.AddRange(Enum.GetValues(typeof(JournalStatus)).Cast<JournalStatus>());
        }

        _journalsTableRef?.ClearHighlightRows();
        _journals = await _journalsManager.GetAll(journalStatusList, _group?.Name, _department?.Name, CancellationToken);
    }

    private async Task UpdateJournalStatus(JournalResponse journal, JournalStatus staus)
    {
        var request = new UpdateJournalStatusApiRequest { Status = staus };
        // A null response means the update did not go through, so the row is left unchanged.
        var journalResponse = await _journalsManager.UpdateStatus(journal.Id, request, CancellationToken);
        if (journalResponse is null)
        {
            return;
        }

        // Only LockedOn is copied onto the row object the table already holds, so the table shows
        // the change without a refetch.
        journal.LockedOn = journalResponse.LockedOn;

        // With a status filter, a row whose new status no longer matches stays in the list but is
        // highlighted. For example, under the Locked filter, unlocking a row highlights it and
        // locking it again removes the highlight. With no filter every row matches, so nothing is
        // highlighted.
        if (_journalStatus is not null)
        {
            if (_journalStatus == staus)
            {
                _journalsTableRef?.RemoveHighlightRow(journal.Id);
            }
            else
            {
                _journalsTableRef?.AddHighlightRow(journal.Id);
            }
        }

        // The grid is redrawn so the new LockedOn value and highlight show.
        _journalsTableRef?.RefreshGrid();
    }

    private async Task JournalStatusChangedHandler(JournalStatus? journalStatus)
    {
        // A null status removes the parameter from the URL; navigating to the same page re-runs
        // OnParametersSetAsync, which reloads the list.
        var uriWithQuery = _navigationManager.GetUriWithQueryParameter("status", journalStatus?.ToString());
        _navigationManager.NavigateTo(uriWithQuery);
    }

    #pragma warning disable RCS1163 // Unused parameter.
    private async Task DepartmentChangedHandler(DepartmentResponse? department)
    {
        var uriWithQuery = _navigationManager.GetUriWithQueryParameter("department", department?.Name);
        _navigationManager.NavigateTo(uriWithQuery);
    }

    private async Task GroupChangedHandler(GroupResponse? group)
    {
        var uriWithQuery = _navigationManager.GetUriWithQueryParameter("group", group?.Name);
        _navigationManager.NavigateTo(uriWithQuery);
    }

    /// <summary>
    /// The sender and arguments are ignored; only a re-render is needed to switch tables.
    /// </summary>
    private void OnIsSmallScreenChanged(object? obj, EventArgs nav)
    {
        StateHasChanged();
    }

    /// <summary>
    /// The event is unsubscribed before base disposal so the page stops reacting to screen-size
    /// changes once it is gone.
    /// </summary>
    public override void Dispose()
    {
        _appStateManager.IsSmallScreenChanged -= OnIsSmallScreenChanged;
        base.Dispose();
    }
}
