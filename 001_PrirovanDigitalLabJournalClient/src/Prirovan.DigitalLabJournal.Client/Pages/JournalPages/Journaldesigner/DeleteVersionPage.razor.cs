/*
 * Renders a page that confirms and performs deletion of one journal version. Initialization loads
 * the journal and then the version, stopping at the first one that is missing. When both are
 * found, it maps the version into an edit request for DeleteVersionForm to display and reads the
 * user's View permission. The form's OnDelete event runs DeleteJournalVersion, which calls the
 * versions manager. On success it shows a message and, if allowed, navigates to the versions list.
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
using Prirovan.DigitalLabJournal.Client.Extensions;
using Prirovan.DigitalLabJournal.Client.Contracts.Services;
using Prirovan.DigitalLabJournal.Client.Layouts;
using Prirovan.DigitalLabJournal.Client.Infrastructure.JournalVersions;
using Prirovan.DigitalLabJournal.Client.Infrastructure.Journals;
using Prirovan.DigitalLabJournal.Client.Pages.JournalPages.Journaldesigner.Components;
using Prirovan.DigitalLabJournal.Client.Helpers;
using Prirovan.DigitalLabJournal.Client.Services;

namespace Prirovan.DigitalLabJournal.Client.Pages.JournalPages.Journaldesigner;

/// <summary>
/// Both attributes apply together, so the user needs the View and the Delete policy.
/// </summary>
[Authorize(Policy = "Permissions.Versions.View")]
[Authorize(Policy = "Permissions.Versions.Delete")]
[Route("/journals/{JournalId:guid}/versions/{VersionId:guid}/delete")]
public class DeleteVersionPage : CancelableComponent
{
    [Parameter]
    public Guid JournalId { get; set; }
    [Parameter]
    public Guid VersionId { get; set; }

    private JournalResponse? _journal;
    private JournalVersionResponse? _version;
    /// <summary>
    /// Filled from the View permission; only when true does a successful delete navigate to the
    /// versions list.
    /// </summary>
    private bool _redirectToJournalVersionsPageAfterDelete;
    /// <summary>
    /// Set in the finally block, so rendering starts once loading ends, however it ended.
    /// </summary>
    private bool _isInitialized = false;

    [Inject] private JournalVersionsMapper _versionMapper { get; set; } = default!;
    [Inject] private AuthenticationStateProvider _authenticationStateProvider { get; set; } = default!;
    [Inject] private JournalVersionsManager _versionsManager { get; set; } = default!;
    [Inject] private JournalsManager _journalsManager { get; set; } = default!;
    [Inject] private IStringLocalizer<DeleteVersionPage> _localizer { get; set; } = default!;
    [Inject] private NavigationHistory _navigationHistory { get; set; } = default!;
    [Inject] private NavigationManager _navigationManager { get; set; } = default!;
    [Inject] private ISnackbar _snackbar { get; set; } = default!;
    [Inject] private IDialogService _dialogService { get; set; } = default!;
    [Inject] private IBreadcrumbService _breadcrumbService { get; set; } = default!;
    [Inject] private ClientNavigationUrls _clientUrls { get; set; } = default!;
    [Inject] private IAppStateManager _appStateManager { get; set; } = default!;

    /// <summary>
    /// Stays an empty request unless both journal and version load, in which case it is replaced by
    /// the mapped version.
    /// </summary>
    private EditJournalVersionApiRequest _journalVersionApiRequest = new EditJournalVersionApiRequest();

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        if (!_isInitialized)
        {
            return;
        }

        // The two alerts are independent. A missing journal stops loading before the version is
        // fetched, so both alerts then appear together.
        if (_journal is null)
        {
            builder.OpenComponent<MudAlert>(0);
            builder.AddComponentParameter(1, "Severity", Severity.Error);
            builder.AddAttribute(2, "ChildContent", (RenderFragment)(alertContent =>
            {
                alertContent.AddContent(3, _localizer["Journal could not be loaded. Please contact support."].Value);
            }));
            builder.CloseComponent();
        }

        if (_version is null)
        {
            builder.OpenComponent<MudAlert>(4);
            builder.AddComponentParameter(5, "Severity", Severity.Error);
            builder.AddAttribute(6, "ChildContent", (RenderFragment)(alertContent =>
            {
                alertContent.AddContent(7, _localizer["Version could not be loaded. Please contact support."].Value);
            }));
            builder.CloseComponent();
        }

        if (_journal is not null && _version is not null)
        {
            builder.OpenComponent<PageTitle>(8);
            builder.AddAttribute(9, "ChildContent", (RenderFragment)(titleContent =>
            {
                titleContent.AddContent(10, _localizer["Delete version of Journal '{0}'", _journal.Name].Value);
            }));
            builder.CloseComponent();

            builder.OpenComponent<VersionDesignerHeader>(11);
            builder.AddComponentParameter(12, "Journal", _journal);
            // This header title is passed as a fixed string rather than through the localizer.
            builder.AddComponentParameter(13, "HeaderTitle", "Delete Version");
            builder.AddComponentParameter(14, "JournalVersion", _version);
            builder.AddComponentParameter(15, "Localizer", (IStringLocalizer)_localizer);
            builder.CloseComponent();

            builder.OpenComponent<MudContainer>(16);
            builder.AddComponentParameter(17, "MaxWidth", MaxWidth.Large);
            builder.AddAttribute(18, "ChildContent", (RenderFragment)(containerContent =>
            {
                containerContent.OpenComponent<DeleteVersionForm>(19);
                // The mapped request only feeds the form's display; DeleteJournalVersion sends
                // just the two route ids.
                containerContent.AddComponentParameter(20, "JournalVersionRequest", _journalVersionApiRequest);
                containerContent.AddComponentParameter(21, "Journal", _journal);
                containerContent.AddComponentParameter(22, "JournalVersion", _version);
                containerContent.AddComponentParameter(23, "Localizer", (IStringLocalizer)_localizer);
                // The delete callback is created with this page as receiver, so the page
                // re-renders after the delete attempt.
                containerContent.AddComponentParameter(24, "OnDelete", EventCallback.Factory.Create(this, DeleteJournalVersion));
                containerContent.CloseComponent();
            }));
            builder.CloseComponent();
        }
    }

    protected override async Task OnInitializedAsync()
    {
        await base.OnInitializedAsync();
        try
        {
            _journal = await _journalsManager.Get(JournalId, CancellationToken);
            if (_journal is null)
            {
                // Returning here leaves _version null, which is why a missing journal also shows
                // the version alert.
                return;
            }

            var breadcrumbs = new List<BreadcrumbItem>()
            {
                new BreadcrumbItem(_localizer["Journals"], _clientUrls.JournalListPage(), false, icon:DrasalixIcons.Journal)
            };
            breadcrumbs.Add(new BreadcrumbItem(_journal.Name, _clientUrls.JournalVersionsPage(JournalId), false, icon: DrasalixIcons.Journal));

            _version = await _versionsManager.Get(JournalId, VersionId, CancellationToken);
            if (_version is null)
            {
                return;
            }
            breadcrumbs.Add(new BreadcrumbItem(_localizer["Versions"], _clientUrls.JournalVersionsPage(JournalId), false, icon: DrasalixIcons.Versions));
            breadcrumbs.Add(new BreadcrumbItem(_localizer["Delete"], _clientUrls.JournalVersionsPage(JournalId), false, icon: DrasalixIcons.Delete));
            _breadcrumbService.SetBreadcrumbItems(breadcrumbs);

            // Mapping runs only after both lookups succeeded, using the route ids together with
            // the loaded version.
            _journalVersionApiRequest = _versionMapper.Map(JournalId, VersionId, _version);

            var user = (await _authenticationStateProvider.GetAuthenticationStateAsync()).User;
            _redirectToJournalVersionsPageAfterDelete = user.HasPermission("Permissions.Versions.View");
        }
        finally
        {
            _isInitialized = true;
        }
    }

    private async Task DeleteJournalVersion()
    {
        // The manager reports success as a bool; on false this method shows nothing and leaves the
        // page as it is.
        var deleted = await _versionsManager.Delete(JournalId, VersionId, CancellationToken);

        if (deleted)
        {
            _snackbar.Add(_localizer["Journal version has been deleted"], Severity.Success, options =>
            {
                // The success message stays visible across the redirect to the versions list.
                options.CloseAfterNavigation = false;
            });

            // Users without View permission stay on this page after deletion, still showing the
            // deleted version's details.
            if (_redirectToJournalVersionsPageAfterDelete)
            {
                _navigationManager.NavigateTo(_clientUrls.JournalVersionsPage(JournalId), new NavigationOptions() { HistoryEntryState = "IgnoreConfirmation" });
            }
        }
    }
}
