/*
 * Adds a row to a journal's active version. Initialization loads the journal, then its latest
 * active version, then optionally the last inserted row, and sets breadcrumbs only when both the
 * journal and the version are found. A valid form submit posts the row, then either navigates to
 * the rows page or keeps the user here and appends the row to a local list. A small-screen change
 * event re-renders the page, and Dispose unsubscribes from it.
 */
#nullable disable

using Prirovan.DigitalLabJournal.Client.Pages.JournalPages.Tablegenerator.Components;

namespace Prirovan.DigitalLabJournal.Client.Pages.JournalPages.Formgenerator;

[Authorize(Policy = "Permissions.Rows")]
[Authorize(Policy = "Permissions.Rows.Create")]
[Route("/journals/{JournalId:guid}/versions/active/rows/add")]
[Route("/journals/{JournalId:guid}/rows/add")]
public partial class AddRowPage : CancelableComponent
{
    [Parameter]
    public Guid JournalId { get; set; }


    [Inject]
    private JournalRowsManager _journalRowsManager { get; set; }

    [Inject]
    private JournalVersionsManager _journalVersionsManager { get; set; }

    [Inject]
    private JournalsManager _journalsManager { get; set; }

    [Inject]
    private IStringLocalizer<AddRowPage> _localizer { get; set; }

    private JournalResponse _journal;

    private JournalVersionResponse _activeVersion;

    private bool _isInitialized;

    private List<JournalRowResponse> _latestRows = new List<JournalRowResponse>();

    private List<JournalRowResponse> _latestInsertedRows = new List<JournalRowResponse>();

    private RowsTable _recentlyEnteredRowsTableRef;

    private SmallRowsTable _recentlyEnteredSmallRowsTableRef;

    protected override async Task OnInitializedAsync()
    {
        await base.OnInitializedAsync();

        try
        {
            // Paired with the unsubscription in Dispose; without it the app state manager would
            // keep a reference to this page after it is gone.
            _appStateManager.IsSmallScreenChanged += OnIsSmallScreenChanged;

            await InitializeToAddNewRow();
        }
        finally
        {
            // Set in finally so it becomes true whether loading completes, returns early on a
            // missing journal or version, or throws.
            _isInitialized = true;
        }
    }

    private async Task InitializeToAddNewRow()
    {
        var breadcrumbs = new List<BreadcrumbItem>
        {
            new BreadcrumbItem(_localizer["Journals"], _clientUrls.JournalListPage(), false, DrasalixIcons.Journal)
        };

        _journal = await _journalsManager.Get(JournalId, CancellationToken);
        // A missing journal ends initialization early, leaving _activeVersion null and the
        // breadcrumbs unset.
        if (_journal == null)
        {
            return;
        }

        breadcrumbs.Add(new BreadcrumbItem(_journal.Name, _clientUrls.JournalVersionsPage(JournalId), false, DrasalixIcons.Journal));

        _activeVersion = await _journalVersionsManager.GetLatestActiveVersion(JournalId, CancellationToken);
        // Same early exit for a journal with no active version; ConfigureLastInsertedRow reads
        // _activeVersion, so it must run after this check.
        if (_activeVersion == null)
        {
            return;
        }

        await ConfigureLastInsertedRow();

        breadcrumbs.Add(new BreadcrumbItem(_localizer["Version {0}", _activeVersion.VersionIndexString], _clientUrls.JournalRowsPage(JournalId, _activeVersion.Id), false, DrasalixIcons.Versions));
        breadcrumbs.Add(new BreadcrumbItem(_localizer["Add"], null, true, DrasalixIcons.Entries));
        _breadcrumbService.SetBreadcrumbItems(breadcrumbs);
    }

    private async Task ConfigureLastInsertedRow()
    {
        // The version's ShowLastInsertedRow setting gates the extra request; when it is false,
        // _latestInsertedRows stays empty.
        if (!_activeVersion.ShowLastInsertedRow)
        {
            return;
        }

        var latestInsertedRow =
            await _journalRowsManager.GetLastInsertedRow(JournalId, _activeVersion.Id, CancellationToken);

        if (latestInsertedRow != null)
        {
            // At most one row is added, and only when the server returned one.
            _latestInsertedRows.Add(latestInsertedRow);
        }
    }

    private async Task OnValidSubmitHandler(AddJournalRowApiRequest newRow)
    {
        // Uses _journal and _activeVersion loaded during initialization; a null result shows no
        // message and changes nothing.
        var myRow = await _journalRowsManager.Add(_journal.Id, _activeVersion.Id, newRow, CancellationToken);

        if (myRow != null)
        {
            _snackbar.Add(_localizer["New entry has been added to Journal '{0}'", _journal.Name],
                Severity.Success, options => options.CloseAfterNavigation = true);

            if (_activeVersion.RedirectAfterAddRow)
            {
                _navigationManager.NavigateTo(_clientUrls.JournalRowsPage(JournalId, _activeVersion.Id),
                    new NavigationOptions { HistoryEntryState = "IgnoreConfirmation" });
            }
            else
            {
                // Rows accumulate across submissions, so several entries in a row all stay listed;
                // the table reference is null until that table has been rendered.
                _latestRows.Add(myRow);

                _recentlyEnteredRowsTableRef?.RefreshGrid();
            }
        }
    }

    private void OnIsSmallScreenChanged(object obj, EventArgs nav)
    {
        // Re-renders so the page reflects the new screen size.
        StateHasChanged();
    }

    public override void Dispose()
    {
        _appStateManager.IsSmallScreenChanged -= OnIsSmallScreenChanged;
        base.Dispose();
    }
}
