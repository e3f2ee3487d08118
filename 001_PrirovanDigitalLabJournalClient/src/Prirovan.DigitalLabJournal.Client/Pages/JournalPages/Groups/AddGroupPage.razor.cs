/*
 * Renders the page for creating a group: a title, a header showing the name being typed, and a
 * form inside a small container. The form reports edits through callbacks that update the header
 * name and the page's copy of the request, and its submit callback sends the request through the
 * groups manager. On initialization the page sets breadcrumbs and reads the user's permissions
 * once. That reading decides whether a successful add navigates to the group list or clears the
 * form for another entry. API errors go back to the form through a captured component reference,
 * so that reference must be set before a submit arrives.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using MudBlazor;
using Prirovan.DigitalLabJournal.Application.Groups.AddGroups;
using Prirovan.DigitalLabJournal.Client.Components;
using Prirovan.DigitalLabJournal.Client.Contracts.Managers;
using Prirovan.DigitalLabJournal.Client.Contracts.Services;
using Prirovan.DigitalLabJournal.Client.Extensions;
using Prirovan.DigitalLabJournal.Client.Helpers;
using Prirovan.DigitalLabJournal.Client.Infrastructure.Groups;
using Prirovan.DigitalLabJournal.Client.Layouts;
using Prirovan.DigitalLabJournal.Client.Pages.JournalPages.Groups.Components;
using Prirovan.DigitalLabJournal.Client.Services;
using Prirovan.DigitalLabJournal.CrossCutting;

namespace Prirovan.DigitalLabJournal.Client.Pages.JournalPages.Groups;

[Authorize(Policy = "Permissions.Groups.View")]
[Authorize(Policy = "Permissions.Groups.Create")]
[Route("/groups/add")]
public class AddGroupPage : CancelableComponent
{
    [Inject] private AuthenticationStateProvider _authenticationStateProvider { get; set; } = null!;
    [Inject] private GroupsManager _groupsManager { get; set; } = null!;
    [Inject] private IStringLocalizer<AddGroupPage> _localizer { get; set; } = null!;
    [Inject] private NavigationHistory _navigationHistory { get; set; } = null!;
    [Inject] private NavigationManager _navigationManager { get; set; } = null!;
    [Inject] private ISnackbar _snackbar { get; set; } = null!;
    [Inject] private IDialogService _dialogService { get; set; } = null!;
    [Inject] private IBreadcrumbService _breadcrumbService { get; set; } = null!;
    [Inject] private ClientNavigationUrls _clientUrls { get; set; } = null!;
    [Inject] private IAppStateManager _appStateManager { get; set; } = null!;

    /// <summary>
    /// Set once in OnInitializedAsync from the view permission, and read after a successful add to
    /// choose between navigating away and resetting the form.
    /// </summary>
    private bool _redirectToGroupsPageAfterAdd;
    /// <summary>
    /// Name passed to the header; it starts null and only OnGroupApiRequestChangedHandler updates
    /// it, so the header gets null until the form first reports a change.
    /// </summary>
    private string _groupName;
    /// <summary>
    /// Filled by the reference capture in BuildRenderTree once the form has rendered; used to hand
    /// API errors to the form and to reset it.
    /// </summary>
    private AddGroupForm? _addGroupFormRef;
    /// <summary>
    /// Request object bound two ways to the form; it is replaced whenever the form raises
    /// AddGroupApiRequestChanged.
    /// </summary>
    private AddGroupApiRequest _addGroupApiRequest = new();

    /// <summary>
    /// Sequence numbers are fixed literals so Blazor's diff can match frames across renders; 3 and
    /// 6 are unused, and a new frame must not reuse a number already taken in the same builder.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<PageTitle>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(titleBuilder =>
        {
            titleBuilder.AddContent(2, _localizer["Add Group"].Value);
        }));
        builder.CloseComponent();

        builder.OpenComponent<AddGroupHeader>(4);
        builder.AddComponentParameter(5, "GroupName", _groupName);
        builder.CloseComponent();

        builder.OpenComponent<MudContainer>(7);
        builder.AddComponentParameter(8, "MaxWidth", MaxWidth.Small);
        builder.AddAttribute(9, "ChildContent", (RenderFragment)(containerBuilder =>
        {
            containerBuilder.OpenComponent<AddGroupForm>(10);
            // Two callbacks fire on form changes: OnGroupApiRequestChanged feeds the header name,
            // while AddGroupApiRequestChanged below replaces the bound request as the other half
            // of the two-way binding.
            containerBuilder.AddComponentParameter(11, "OnGroupApiRequestChanged",
                EventCallback.Factory.Create<AddGroupApiRequest>(this, OnGroupApiRequestChangedHandler));
            containerBuilder.AddComponentParameter(12, "OnSubmit",
                EventCallback.Factory.Create<AddGroupApiRequest>(this, OnAddGroupFormSubmitHandler));
            containerBuilder.AddComponentParameter(13, "AddGroupApiRequest", _addGroupApiRequest);
            containerBuilder.AddComponentParameter(14, "AddGroupApiRequestChanged",
                EventCallback.Factory.Create<AddGroupApiRequest>(this, value => _addGroupApiRequest = value));
            // The captured reference is what the submit handler uses for ApiExceptionFallback and
            // ResetForm.
            containerBuilder.AddComponentReferenceCapture(15, value => _addGroupFormRef = (AddGroupForm)value);
            containerBuilder.CloseComponent();
        }));
        builder.CloseComponent();
    }

    protected override async Task OnInitializedAsync()
    {
        await base.OnInitializedAsync();
        var items = new List<BreadcrumbItem>
        {
            new(_localizer["Groups"], _clientUrls.GroupListPage(), false, DrasalixIcons.Group),
            new(_localizer["Add"], _clientUrls.AddGroupPage(), false, DrasalixIcons.Add)
        };

        // Breadcrumbs are set before any await that follows, so they are in place on the first
        // render.
        _breadcrumbService.SetBreadcrumbItems(items);

        // Permission is read only here, so a change in authentication state while the page is open
        // does not change what happens after an add.
        var result = await _authenticationStateProvider.GetAuthenticationStateAsync();
        _redirectToGroupsPageAfterAdd = result.User.HasPermission("Permissions.Groups.View");
    }
    private void OnGroupApiRequestChangedHandler(AddGroupApiRequest addGroupApiRequest)
    {
        // The null-conditional keeps a null request from throwing; the header name then becomes
        // null.
        _groupName = addGroupApiRequest?.Name;
    }
    private async Task OnAddGroupFormSubmitHandler(AddGroupApiRequest addGroupApiRequest)
    {
        // Only a non-null response is treated as success; the error callback forwards the error
        // response to the form and relies on _addGroupFormRef having been captured already.
        var addGroupResponse = await _groupsManager.Add(addGroupApiRequest, errorResponse =>
        {
            _addGroupFormRef!.ApiExceptionFallback(errorResponse);
        }, CancellationToken);

        if (addGroupResponse is not null)
        {
            // CloseAfterNavigation lets this success message be dismissed when the redirect below
            // leaves the page.
            _snackbar.Add(
                _localizer["New group has been added with name '{0}'", addGroupResponse.Name],
                Severity.Success,
                options => { options.CloseAfterNavigation = true; }
            );

            if (_redirectToGroupsPageAfterAdd)
            {
                // The navigation carries the history-entry state "IgnoreConfirmation", which code
                // reading NavigationManager.HistoryEntryState can use to tell this post-save
                // redirect apart.
                _navigationManager.NavigateTo(_clientUrls.GroupListPage(), new NavigationOptions
                {
                    HistoryEntryState = "IgnoreConfirmation"
                });
            }
            else
            {
                // Users who may create but not view groups stay on the page, and the form is
                // cleared for another entry.
                _addGroupFormRef?.ResetForm();
            }
        }
    }
}
