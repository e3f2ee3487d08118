/*
 * Reloads the journals for GroupName whenever parameters are set, passing an empty status list and
 * a null third filter, and stores the result in _groupJournals.
 */
#nullable disable

namespace Prirovan.DigitalLabJournal.Client.Pages.JournalPages.Groups.Components;

public partial class GroupsTableDetail : CancelableComponent
{
    [Inject]
    private JournalsManager _journalsManager { get; set; }

    [Parameter]
    public string GroupName { get; set; }
    
    private List<JournalResponse> _groupJournals;

    protected override async Task OnParametersSetAsync()
    {
        _groupJournals = await _journalsManager.GetAll(new List<JournalStatus>(), GroupName, null, CancellationToken);
    }
}
