/*
 * Loads a journal and one of its versions, fills the breadcrumb trail, and turns the version into
 * an edit request bound to an edit form. OnInitializedAsync fills _journal, _version and
 * _editJournalVersionApiRequest, then sets _isInitialized in a finally block so BuildRenderTree
 * shows either error alerts or the form. The form's valid submit calls EditJournalVersion and its
 * edit-and-release action calls EditAndReleaseJournalVersion. Both handlers send the API errors
 * back into the form through the reference captured during render. On success they show a
 * snackbar, may navigate to the versions page, and lock the form as read-only.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using MudBlazor;
using Prirovan.DigitalLabJournal.Application.Journals;
using Prirovan.DigitalLabJournal.Application.JournalVersions;
using Prirovan.DigitalLabJournal.Application.JournalVersions.EditJournalVersion;
using Prirovan.DigitalLabJournal.Client.Components;
using Prirovan.DigitalLabJournal.Client.Contracts.Managers;
using Prirovan.DigitalLabJournal.Client.Contracts.Services;
using Prirovan.DigitalLabJournal.Client.Extensions;
using Prirovan.DigitalLabJournal.Client.Helpers;
using Prirovan.DigitalLabJournal.Client.Infrastructure.JournalVersions;
using Prirovan.DigitalLabJournal.Client.Layouts;
using Prirovan.DigitalLabJournal.Client.Pages.JournalPages.Journaldesigner.Components;
using Prirovan.DigitalLabJournal.Client.Services;
using Prirovan.DigitalLabJournal.CrossCutting;

namespace Prirovan.DigitalLabJournal.Client.Pages.JournalPages.Journaldesigner;

/// <summary>
/// Both policies must succeed, because ASP.NET Core combines several Authorize attributes so that
/// all of them apply.
/// </summary>
[Authorize(Policy = "Permissions.Versions.View")]
[Authorize(Policy = "Permissions.Versions.Edit")]
[Route("/journals/{JournalId:guid}/versions/{VersionId:guid}/edit")]
public class EditVersionPage : CancelableComponent
{
    [Inject] private JournalVersionsMapper _versionMapper { get; set; }
    [Inject] private AuthenticationStateProvider _authenticationStateProvider { get; set; }
    [Inject] private JournalVersionsManager _versionsManager { get; set; }
    [Inject] private Infrastructure.Journals.JournalsManager _journalsManager { get; set; }
    [Inject] private IStringLocalizer<EditVersionPage> _localizer { get; set; }
    [Inject] private NavigationHistory _navigationHistory { get; set; }
    [Inject] private NavigationManager _navigationManager { get; set; }
    [Inject] private ISnackbar _snackbar { get; set; }
    [Inject] private IDialogService _dialogService { get; set; }
    [Inject] private IBreadcrumbService _breadcrumbService { get; set; }
    [Inject] private ClientNavigationUrls _clientUrls { get; set; }
    [Inject] private IAppStateManager _appStateManager { get; set; }

    /// <summary>
    /// Null until OnInitializedAsync loads it, and it stays null if the manager returns null.
    /// </summary>
    private JournalResponse _journal;
    /// <summary>
    /// Only fetched once the journal has loaded, so it stays null whenever _journal is null.
    /// </summary>
    private JournalVersionResponse _version;

    /// <summary>
    /// Renders nothing until initialization has finished, so the error alerts do not show while
    /// data is still loading.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        if (_isInitialized)
        {
            // When the journal is missing, OnInitializedAsync returns before fetching the version,
            // so both this alert and the version alert render.
            if (_journal == null)
            {
                builder.OpenComponent<MudAlert>(0);
                builder.AddComponentParameter(1, "Severity", Severity.Error);
                builder.AddComponentParameter(2, "ChildContent", (RenderFragment)(content =>
                    content.AddContent(3, _localizer["Journal could not be loaded. Please contact support."].Value)));
                builder.CloseComponent();
            }

            if (_version == null)
            {
                builder.OpenComponent<MudAlert>(4);
                builder.AddComponentParameter(5, "Severity", Severity.Error);
                builder.AddComponentParameter(6, "ChildContent", (RenderFragment)(content =>
                    content.AddContent(7, _localizer["Version could not be loaded. Please contact support."].Value)));
                builder.CloseComponent();
            }

            // The title, the header and the form need both objects, so they are skipped if either
            // one is missing.
            if (_journal != null && _version != null)
            {
                builder.OpenComponent<PageTitle>(8);
                builder.AddComponentParameter(9, "ChildContent", (RenderFragment)(content =>
                    content.AddContent(10, _localizer["Edit version of Journal '{0}'", _journal.Name].Value)));
                builder.CloseComponent();

                builder.OpenComponent<VersionDesignerHeader>(11);
                builder.AddComponentParameter(12, "Journal", _journal);
                builder.AddComponentParameter(13, "HeaderTitle", _localizer["Edit Version"].Value);
                builder.AddComponentParameter(14, "JournalVersion", _version);
                builder.AddComponentParameter(15, "Localizer", (IStringLocalizer)_localizer);
                builder.CloseComponent();

                builder.OpenComponent<MudContainer>(16);
                builder.AddComponentParameter(17, "MaxWidth", MaxWidth.Large);
                builder.AddComponentParameter(18, "ChildContent", (RenderFragment)(container =>
                {
                    // The form exists only in this branch, so _editVersionFormComponentRef is set
                    // only after both loads have succeeded.
                    container.OpenComponent<EditVersionForm>(19);
                    container.AddComponentParameter(20, "OnValidSubmit",
                        EventCallback.Factory.Create(this, EditJournalVersion));
                    container.AddComponentParameter(21, "Journal", _journal);
                    container.AddComponentParameter(22, "Localizer", (IStringLocalizer)_localizer);
                    container.AddComponentParameter(23, "ReadOnlyForm", _readonlyForm);
                    container.AddComponentParameter(24, "ShowReleaseButton", _userHasAccessToReleaseVersion);
                    container.AddComponentParameter(25, "OnEditAndRelease",
                        EventCallback.Factory.Create(this, EditAndReleaseJournalVersion));
                    container.AddComponentParameter(26, "JournalVersionRequest", _editJournalVersionApiRequest);
                    // Two-way binding: the form replaces the page's request through this callback,
                    // and the replaced object is what Edit later sends.
                    container.AddComponentParameter(27, "JournalVersionRequestChanged",
                        EventCallback.Factory.Create<EditJournalVersionApiRequest>(this,
                            value => _editJournalVersionApiRequest = value));
                    // The captured form instance lets the error callbacks in the submit handlers
                    // call ApiExceptionFallback on it.
                    container.AddComponentReferenceCapture(28,
                        value => _editVersionFormComponentRef = (EditVersionForm)value);
                    container.CloseComponent();
                }));
                builder.CloseComponent();
            }
        }
    }

    [Parameter]
    public Guid JournalId { get; set; }

    [Parameter]
    public Guid VersionId { get; set; }

    /// <summary>
    /// Starts as an empty request so the field is never null, and is replaced by the mapped version
    /// during initialization.
    /// </summary>
    private EditJournalVersionApiRequest _editJournalVersionApiRequest = new EditJournalVersionApiRequest();

    /// <summary>
    /// Steps run in this order: journal, journal breadcrumbs, version, version breadcrumbs, request
    /// mapping, then permission flags. An early return skips everything after it, leaving the
    /// breadcrumbs unset and both permission flags false. An exception still sets _isInitialized in
    /// the finally block and then propagates.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        await base.OnInitializedAsync();

        try
        {
            _journal = await _journalsManager.Get(JournalId, CancellationToken);
            if (_journal == null) return;

            var breadcrumbs = new List<BreadcrumbItem>
            {
                new BreadcrumbItem(_localizer["Journals"], _clientUrls.JournalListPage(), false,
                    DrasalixIcons.Journal),
            };

            breadcrumbs.Add(new BreadcrumbItem(_journal.Name, _clientUrls.JournalVersionsPage(JournalId), false,
                DrasalixIcons.Journal));

            _version = await _versionsManager.Get(JournalId, VersionId, CancellationToken);
            if (_version == null) return;

            // The Versions and Edit crumbs both link to the journal's versions page.
            breadcrumbs.Add(new BreadcrumbItem(_localizer["Versions"], _clientUrls.JournalVersionsPage(JournalId),
                false, DrasalixIcons.Versions));
            breadcrumbs.Add(new BreadcrumbItem(_localizer["Edit"], _clientUrls.JournalVersionsPage(JournalId), false,
                DrasalixIcons.Edit));
            // Breadcrumbs are published only when both the journal and the version have loaded.
            _breadcrumbService.SetBreadcrumbItems(breadcrumbs);
            _editJournalVersionApiRequest = _versionMapper.Map(JournalId, VersionId, _version);

            var authState = await _authenticationStateProvider.GetAuthenticationStateAsync();
            // Decides whether a successful save navigates away or keeps the user on this page.
            _redirectToJournalVersionsPageAfterUpdate = authState.User.HasPermission("Permissions.Versions.View");
            _userHasAccessToReleaseVersion = authState.User.HasPermission("Permissions.Versions.Release");
        }
        finally
        {
            _isInitialized = true;
        }
    }

    private bool _redirectToJournalVersionsPageAfterUpdate;
    /// <summary>
    /// A null result from Edit means the call failed. Its errors have already been passed to the
    /// form by the callback, so nothing more happens here. If the call succeeds, a snackbar is
    /// shown, the page may redirect, and the form is made read-only.
    /// </summary>
    private async Task EditJournalVersion()
    {
        var result = await _versionsManager.Edit(JournalId, VersionId, _editJournalVersionApiRequest,
            errorResponse =>
            {
                _editVersionFormComponentRef.ApiExceptionFallback(errorResponse);
            }, CancellationToken);

        if (result == null)
        {
            return;
        }

        // CloseAfterNavigation is false so the message stays visible through the redirect that may
        // follow.
        _snackbar.Add(_localizer["Journal version has been updated"], Severity.Success,
            options => { options.CloseAfterNavigation = false; });

        if (_redirectToJournalVersionsPageAfterUpdate)
        {
            // The navigation carries the state string "IgnoreConfirmation" as its history entry
            // state.
            _navigationManager.NavigateTo(_clientUrls.JournalVersionsPage(JournalId),
                new NavigationOptions { HistoryEntryState = "IgnoreConfirmation" });
        }

        // Set even when the page redirects. If it stays on this page, the form becomes read-only
        // after a successful save.
        _readonlyForm = true;
    }

    private EditVersionForm _editVersionFormComponentRef;
    
    private bool _userHasAccessToReleaseVersion;
    
    /// <summary>
    /// Saves the edits first and releases only if the save returned a result. If the release then
    /// fails, the edit stays saved, no snackbar is shown, and the form stays editable.
    /// </summary>
    private async Task EditAndReleaseJournalVersion()
    {
        // Returns without making any call when the release permission flag is false, including
        // when initialization stopped early.
        if (!_userHasAccessToReleaseVersion) return;

        var result = await _versionsManager.Edit(JournalId, VersionId, _editJournalVersionApiRequest,
            errorResponse =>
            {
                _editVersionFormComponentRef.ApiExceptionFallback(errorResponse);
            }, CancellationToken);

        if (result == null) return;

        // Release sends no request body and relies only on the journal and version ids, so it acts
        // on the state the preceding Edit saved.
        var releaseResult = await _versionsManager.Release(JournalId, VersionId, errorResponse =>
        {
            _editVersionFormComponentRef.ApiExceptionFallback(errorResponse);
        }, CancellationToken);

        if (releaseResult == null) return;

        _snackbar.Add(_localizer["Journal version has been released"], Severity.Success,
            options => { options.CloseAfterNavigation = false; });

        if (_redirectToJournalVersionsPageAfterUpdate)
        {
            _navigationManager.NavigateTo(_clientUrls.JournalVersionsPage(JournalId),
                new NavigationOptions { HistoryEntryState = "IgnoreConfirmation" });
        }

        _readonlyForm = true;
    }

    /// <summary>
    /// False until a successful save or release. It is passed to the form as ReadOnlyForm.
    /// </summary>
    private bool _readonlyForm;
    /// <summary>
    /// Set in OnInitializedAsync's finally block whether loading succeeded, returned early or
    /// threw.
    /// </summary>
    private bool _isInitialized;
}
