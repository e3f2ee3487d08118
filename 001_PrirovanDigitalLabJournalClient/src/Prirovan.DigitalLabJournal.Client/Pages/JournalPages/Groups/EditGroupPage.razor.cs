/*
 * Loads a group by the route id, maps it into an edit request and renders an edit form for it,
 * then sends the edited request through the groups manager on submit. The form is rendered only
 * after the load has produced a request, so a null load leaves the container empty while the title
 * and header still render. As on the add page, form callbacks update the header name and the bound
 * request, and API errors return to the form through a captured reference. A permission read at
 * initialization decides whether a successful save redirects to the group list.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using MudBlazor;
using Prirovan.DigitalLabJournal.Application.Groups;
using Prirovan.DigitalLabJournal.Application.Groups.EditGroup;
using Prirovan.DigitalLabJournal.Client.Components;
using Prirovan.DigitalLabJournal.Client.Contracts.Managers;
using Prirovan.DigitalLabJournal.Client.Contracts.Services;
using Prirovan.DigitalLabJournal.Client.Extensions;
using Prirovan.DigitalLabJournal.Client.Helpers;
using Prirovan.DigitalLabJournal.Client.Infrastructure.Groups;
using GroupsMapper = Prirovan.DigitalLabJournal.Client.Infrastructure.Groups.GroupsMapper;
using Prirovan.DigitalLabJournal.Client.Layouts;
using Prirovan.DigitalLabJournal.Client.Pages.JournalPages.Groups.Components;
using Prirovan.DigitalLabJournal.Client.Services;

namespace Prirovan.DigitalLabJournal.Client.Pages.JournalPages.Groups;

[Authorize(Policy = "Permissions.Groups.View")]
[Authorize(Policy = "Permissions.Groups.Edit")]
[Route("/groups/{GroupId:guid}/edit")]
public class EditGroupPage : CancelableComponent
{
    /// <summary>
    /// Bound from the {GroupId:guid} route segment, so only GUID-shaped paths reach this page.
    /// </summary>
    [Parameter] public Guid GroupId { get; set; }
    [Inject] private AuthenticationStateProvider _authenticationStateProvider { get; set; } = null!;
    [Inject] private GroupsMapper _groupsMapper { get; set; } = null!;
    [Inject] private GroupsManager _groupsManager { get; set; } = null!;
    [Inject] private IStringLocalizer<EditGroupPage> _localizer { get; set; } = null!;
    [Inject] private NavigationHistory _navigationHistory { get; set; } = null!;
    [Inject] private NavigationManager _navigationManager { get; set; } = null!;
    [Inject] private ISnackbar _snackbar { get; set; } = null!;
    [Inject] private IDialogService _dialogService { get; set; } = null!;
    [Inject] private IBreadcrumbService _breadcrumbService { get; set; } = null!;
    [Inject] private ClientNavigationUrls _clientUrls { get; set; } = null!;
    [Inject] private IAppStateManager _appStateManager { get; set; } = null!;

    /// <summary>
    /// Set once at initialization. When it is false, a successful save keeps the user here with the
    /// edited values, because there is no reset branch.
    /// </summary>
    private bool _redirectToGroupsPageAfterEdit;
    /// <summary>
    /// Not seeded from the loaded group; it stays null until the form reports a change through
    /// OnGroupApiRequestChangedHandler.
    /// </summary>
    private string _groupName;
    private EditGroupForm? _editGroupFormRef;
    /// <summary>
    /// Non-null only when _groupResponse was loaded and mapped, which is what makes the
    /// null-forgiving access to _groupResponse in BuildRenderTree hold.
    /// </summary>
    private EditGroupApiRequest? _editGroupApiRequest;
    /// <summary>
    /// Stays null when Get returns null, and then the form is never rendered.
    /// </summary>
    private GroupResponse? _groupResponse;

    /// <summary>
    /// Sequence numbers are fixed literals for Blazor's diff; 3 and 6 are unused and must not be
    /// reused for other frames in the same builder.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<PageTitle>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(titleBuilder =>
        {
            titleBuilder.AddContent(2, _localizer["Edit Group"].Value);
        }));
        builder.CloseComponent();

        builder.OpenComponent<EditGroupHeader>(4);
        builder.AddComponentParameter(5, "GroupName", _groupName);
        builder.CloseComponent();

        builder.OpenComponent<MudContainer>(7);
        builder.AddComponentParameter(8, "MaxWidth", MaxWidth.Small);
        builder.AddAttribute(9, "ChildContent", (RenderFragment)(containerBuilder =>
        {
            // This guard covers both the load still pending and a load that returned null; in
            // either case the container renders empty.
            if (_editGroupApiRequest is not null)
            {
                containerBuilder.OpenComponent<EditGroupForm>(10);
                // The department name comes from the loaded response, not from the edit request,
                // so the form receives it as a separate parameter.
                containerBuilder.AddComponentParameter(11, "DepartmentName", _groupResponse!.DepartmentName);
                containerBuilder.AddComponentParameter(12, "OnGroupApiRequestChanged",
                    EventCallback.Factory.Create<EditGroupApiRequest>(this, OnGroupApiRequestChangedHandler));
                containerBuilder.AddComponentParameter(13, "OnSubmit",
                    EventCallback.Factory.Create<EditGroupApiRequest>(this, OnEditGroupFormSubmitHandler));
                containerBuilder.AddComponentParameter(14, "EditGroupApiRequest", _editGroupApiRequest);
                containerBuilder.AddComponentParameter(15, "EditGroupApiRequestChanged",
                    EventCallback.Factory.Create<EditGroupApiRequest>(this, value => _editGroupApiRequest = value));
                containerBuilder.AddComponentReferenceCapture(16, value => _editGroupFormRef = (EditGroupForm)value);
                containerBuilder.CloseComponent();
            }
        }));
        builder.CloseComponent();
    }

    protected override async Task OnInitializedAsync()
    {
        await base.OnInitializedAsync();
        var items = new List<BreadcrumbItem>
        {
            new(_localizer["Groups"], _clientUrls.GroupListPage(), false, DrasalixIcons.Group),
            new(_localizer["Edit"], _clientUrls.AddGroupPage(), false, DrasalixIcons.Edit)
        };

        _breadcrumbService.SetBreadcrumbItems(items);
        // Because this is the first await after the breadcrumbs, Blazor may render once while Get
        // is pending. That render shows no form, and the page renders again when initialization
        // completes.
        _groupResponse = await _groupsManager.Get(GroupId, CancellationToken);
        if (_groupResponse is not null)
        {
            // The mapped request carries the GroupId that the submit handler sends, so the edit
            // targets the id in the request.
            _editGroupApiRequest = _groupsMapper.Map(_groupResponse);
        }

        var result = await _authenticationStateProvider.GetAuthenticationStateAsync();
        // Read once, like on the add page; later permission changes do not affect post-save
        // behaviour.
        _redirectToGroupsPageAfterEdit = result.User.HasPermission("Permissions.Groups.View");
    }
    private void OnGroupApiRequestChangedHandler(EditGroupApiRequest editGroupApiRequest)
    {
        _groupName = editGroupApiRequest?.Name;
    }
    private async Task OnEditGroupFormSubmitHandler(EditGroupApiRequest editGroupApiRequest)
    {
        // The group id is taken from the submitted request rather than the GroupId route
        // parameter. Only a non-null response counts as success, and error responses are forwarded
        // to the form through its captured reference.
        var editGroupResponse = await _groupsManager.Edit(editGroupApiRequest.GroupId, editGroupApiRequest, errorResponse =>
        {
            _editGroupFormRef!.ApiExceptionFallback(errorResponse);
        }, CancellationToken);

        if (editGroupResponse is not null)
        {
            // CloseAfterNavigation lets the message be dismissed if the redirect below leaves the
            // page.
            _snackbar.Add(
                _localizer["The group has been edited"],
                Severity.Success,
                options => { options.CloseAfterNavigation = true; }
            );
            if (_redirectToGroupsPageAfterEdit)
            {
                // The "IgnoreConfirmation" history-entry state travels with this redirect, so code
                // reading NavigationManager.HistoryEntryState can recognise a post-save
                // navigation.
                _navigationManager.NavigateTo(_clientUrls.GroupListPage(), new NavigationOptions
                {
                    HistoryEntryState = "IgnoreConfirmation"
                });
            }
        }
    }
}
