#nullable disable

namespace Prirovan.DigitalLabJournal.Client.Pages.JournalPages.Groups.Components;

public partial class GroupsTableDetail : CancelableComponent
{
    [Inject]
    private JournalsManager _journalsManager { get; set; }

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

    [Parameter]
    public string GroupName { get; set; }
    
    private List<JournalResponse> _groupJournals;

    protected override async Task OnParametersSetAsync()
    {
        _groupJournals = await _journalsManager.GetAll(new List<JournalStatus>(), GroupName, null, CancellationToken);
    }
}
