/*
 * Lists groups in a table under a header whose add action navigates to the add page. The list is
 * fetched during initialization and again after each successful delete. After that refetch, the
 * table is reset through its captured reference. Deletion starts from the table's callback and
 * goes straight to the groups manager with the component's cancellation token.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using MudBlazor;
using Prirovan.DigitalLabJournal.Application.Groups;
using Prirovan.DigitalLabJournal.Client.Components;
using Prirovan.DigitalLabJournal.Client.Contracts.Managers;
using Prirovan.DigitalLabJournal.Client.Contracts.Services;
using Prirovan.DigitalLabJournal.Client.Helpers;
using Prirovan.DigitalLabJournal.Client.Infrastructure.Groups;
using Prirovan.DigitalLabJournal.Client.Layouts;
using Prirovan.DigitalLabJournal.Client.Pages.JournalPages.Groups.Components;
using Prirovan.DigitalLabJournal.Client.Services;

namespace Prirovan.DigitalLabJournal.Client.Pages.JournalPages.Groups;

[Authorize(Policy = "Permissions.Groups")]
[Authorize(Policy = "Permissions.Groups.View")]
[Route("/groups")]
public class GroupsPage : CancelableComponent
{
    [Inject] private IStringLocalizer<GroupsPage> _localizer { get; set; } = null!;
    [Inject] private GroupsManager _groupsManager { get; set; } = null!;
    [Inject] private NavigationHistory _navigationHistory { get; set; } = null!;
    [Inject] private NavigationManager _navigationManager { get; set; } = null!;
    [Inject] private ISnackbar _snackbar { get; set; } = null!;
    [Inject] private IDialogService _dialogService { get; set; } = null!;
    [Inject] private IBreadcrumbService _breadcrumbService { get; set; } = null!;
    [Inject] private ClientNavigationUrls _clientUrls { get; set; } = null!;
    [Inject] private IAppStateManager _appStateManager { get; set; } = null!;

    /// <summary>
    /// Null until LoadGroups finishes, so a render during the fetch passes null to the table's
    /// Groups parameter.
    /// </summary>
    private List<GroupResponse> _groups;
    /// <summary>
    /// Captured in BuildRenderTree and used only to reset the table after a delete.
    /// </summary>
    private GroupsTable? _groupTableRef;

    /// <summary>
    /// Sequence numbers are fixed literals for Blazor's diff; 3 and 6 are unused.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<PageTitle>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(titleBuilder =>
        {
            titleBuilder.AddContent(2, _localizer["Groups"].Value);
        }));
        builder.CloseComponent();

        builder.OpenComponent<GroupsHeader>(4);
        builder.AddComponentParameter(5, "OnAdd", EventCallback.Factory.Create(this, HandleOnAdd));
        builder.CloseComponent();

        builder.OpenComponent<GroupsTable>(7);
        builder.AddComponentParameter(8, "Groups", _groups);
        builder.AddComponentParameter(9, "OnDeleteGroup",
            EventCallback.Factory.Create<GroupResponse>(this, OnDeleteGroupHandler));
        builder.AddComponentReferenceCapture(10, value => _groupTableRef = (GroupsTable)value);
        builder.CloseComponent();
    }

    protected override async Task OnInitializedAsync()
    {
        // Groups are fetched before the base initialization runs, which is the opposite order from
        // the add and edit pages.
        await LoadGroups();
        await base.OnInitializedAsync();
    }

    private void HandleOnAdd()
    {
        // Plain navigation with no history-entry state, unlike the post-save redirects.
        _navigationManager.NavigateTo(_clientUrls.AddGroupPage());
    }

    private async Task LoadGroups()
    {
        _groups = await _groupsManager.GetAll(CancellationToken);
    }

    private async Task OnDeleteGroupHandler(GroupResponse group)
    {
        // The boolean from Delete gates the refresh; false leaves both the list and the table as
        // they were.
        var confirmed = await _groupsManager.Delete(group.Id, CancellationToken);
        if (confirmed)
        {
            // The whole list is fetched again rather than removing one row locally, so the table
            // shows what the server now returns. The table is then reset through its captured
            // reference.
            _groups = await _groupsManager.GetAll(CancellationToken);
            _groupTableRef.Reset();
        }
    }

}
