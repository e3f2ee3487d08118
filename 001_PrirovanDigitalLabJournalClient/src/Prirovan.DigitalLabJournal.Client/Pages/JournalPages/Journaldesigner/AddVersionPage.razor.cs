/*
 * Renders a page where a user creates a new version of a journal and can optionally release it in
 * the same step. Initialization runs in a fixed order: it loads the journal, then a prepared
 * add-version request, and asks whether to keep a lone default column. It then publishes
 * breadcrumbs and reads the user's permissions, and rendering stays blank until all of that
 * finishes. The request object is shared with AddVersionForm through a two-way binding. The form's
 * submit and add-and-release events call back into this page, which sends the request through the
 * versions manager and hands API errors back to the form through its captured reference.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using MudBlazor;
using Prirovan.DigitalLabJournal.Application.JournalVersions.AddJournalVersion;
using Prirovan.DigitalLabJournal.Client.Components;
using Prirovan.DigitalLabJournal.Client.Extensions;
using Prirovan.DigitalLabJournal.Client.Infrastructure.JournalVersions;
using Prirovan.DigitalLabJournal.Client.Pages.JournalPages.Journaldesigner.Components;
using Prirovan.DigitalLabJournal.Client.Infrastructure.Journals;
using Prirovan.DigitalLabJournal.Client.Services;
using Prirovan.DigitalLabJournal.Client.Contracts.Services;
using Prirovan.DigitalLabJournal.Client.Helpers;
using Prirovan.DigitalLabJournal.Client.Layouts;
using Microsoft.AspNetCore.Authorization;
using Prirovan.DigitalLabJournal.Client.Contracts.Managers;
using Prirovan.DigitalLabJournal.Application.Journals;
using Prirovan.DigitalLabJournal.CrossCutting;

namespace Prirovan.DigitalLabJournal.Client.Pages.JournalPages.Journaldesigner;

/// <summary>
/// Multiple Authorize attributes combine, so the user must satisfy both the View and the Create
/// policy to reach this route.
/// </summary>
[Authorize(Policy = "Permissions.Versions.View")]
[Authorize(Policy = "Permissions.Versions.Create")]
[Route("/journals/{JournalId:guid}/versions/add")]
public class AddVersionPage : CancelableComponent
{
    [Parameter]
    public Guid JournalId { get; set; }

    /// <summary>
    /// Filled from the Release permission during initialization; OnAddAndReleaseHandler quietly
    /// does nothing while this is false.
    /// </summary>
    private bool _userHasAccessToReleaseVersion;
    private JournalResponse? _journal;
    /// <summary>
    /// Filled from the View permission; only when true does a successful add or release navigate to
    /// the versions list.
    /// </summary>
    private bool _redirectToJournalVersionsPageAfterAdd;
    /// <summary>
    /// Assigned by the reference capture in BuildRenderTree; both error fallbacks dereference it,
    /// so they rely on the form having rendered before it can submit.
    /// </summary>
    private AddVersionForm? _addVersionFormComponentRef;
    /// <summary>
    /// Set in the finally block of OnInitializedAsync, so it becomes true whether loading
    /// succeeded, returned early or threw.
    /// </summary>
    private bool _isInitialized = false;

    [Inject] private AuthenticationStateProvider _authenticationStateProvider { get; set; } = default!;
    [Inject] private JournalVersionsManager _versionsManager { get; set; } = default!;
    [Inject] private JournalsManager _journalsManager { get; set; } = default!;
    [Inject] private IStringLocalizer<AddVersionPage> _localizer { get; set; } = default!;
    [Inject] private NavigationHistory _navigationHistory { get; set; } = default!;
    [Inject] private NavigationManager _navigationManager { get; set; } = default!;
    [Inject] private ISnackbar _snackbar { get; set; } = default!;
    [Inject] private IDialogService _dialogService { get; set; } = default!;
    [Inject] private IBreadcrumbService _breadcrumbService { get; set; } = default!;
    [Inject] private ClientNavigationUrls _clientUrls { get; set; } = default!;
    [Inject] private IAppStateManager _appStateManager { get; set; } = default!;

    /// <summary>
    /// Starts empty, is replaced by the prepared request during initialization, and is replaced
    /// again with a fresh empty request after each successful add.
    /// </summary>
    private AddJournalVersionApiRequest _addJournalVersionApiRequest = new();

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Rendering nothing until loading ends keeps the "could not be loaded" alert from flashing
        // while the journal fetch is still running.
        if (!_isInitialized)
        {
            return;
        }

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

        // If the journal loaded but the prepared request came back null, neither branch renders,
        // and the page stays empty without an alert.
        if (_journal is not null && _addJournalVersionApiRequest is not null)
        {
            builder.OpenComponent<PageTitle>(4);
            builder.AddAttribute(5, "ChildContent", (RenderFragment)(titleContent =>
            {
                titleContent.AddContent(6, _localizer["Add version for Journal '{0}'", _journal.Name].Value);
            }));
            builder.CloseComponent();

            builder.OpenComponent<VersionDesignerHeader>(7);
            builder.AddComponentParameter(8, "Journal", _journal);
            builder.AddComponentParameter(9, "Localizer", (IStringLocalizer)_localizer);
            builder.CloseComponent();

            builder.OpenComponent<MudContainer>(10);
            builder.AddComponentParameter(11, "MaxWidth", MaxWidth.Large);
            builder.AddAttribute(12, "ChildContent", (RenderFragment)(containerContent =>
            {
                containerContent.OpenComponent<AddVersionForm>(13);
                // Submitting a valid form runs AddJournalVersion; because the callback is created
                // with this page as receiver, the page re-renders after it completes.
                containerContent.AddComponentParameter(14, "OnValidSubmit", EventCallback.Factory.Create(this, AddJournalVersion));
                containerContent.AddComponentParameter(15, "OnAddAndRelease", EventCallback.Factory.Create(this, OnAddAndReleaseHandler));
                containerContent.AddComponentParameter(16, "Journal", _journal);
                containerContent.AddComponentParameter(17, "Localizer", (IStringLocalizer)_localizer);
                containerContent.AddComponentParameter(18, "JournalVersionRequest", _addJournalVersionApiRequest);
                // Two-way binding: when the form swaps in a new request object, the page keeps it,
                // so AddJournalVersion sends exactly what the form holds.
                containerContent.AddComponentParameter(19, "JournalVersionRequestChanged", EventCallback.Factory.Create<AddJournalVersionApiRequest>(this, value =>
                {
                    _addJournalVersionApiRequest = value;
                }));
                containerContent.AddComponentReferenceCapture(20, componentRef =>
                {
                    _addVersionFormComponentRef = (AddVersionForm)componentRef;
                });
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
                // Returning here skips breadcrumbs and permission checks, but the finally still
                // marks the page initialized, so the error alert renders.
                return;
            }

            var breadcrumbs = new List<BreadcrumbItem>()
            {
                new BreadcrumbItem(_localizer["Journals"], _clientUrls.JournalListPage(), false, icon: DrasalixIcons.Journal)
            };
            breadcrumbs.Add(new BreadcrumbItem(_journal.Name, _clientUrls.JournalVersionsPage(JournalId), false, icon: DrasalixIcons.Journal));

            _addJournalVersionApiRequest = await _versionsManager.GetPreparedAddJournalVersionRequest(JournalId, CancellationToken);
            if (_addJournalVersionApiRequest is null)
            {
                return;
            }

            // Must run after the prepared request is assigned, because it inspects that request's
            // columns and may clear them.
            await ConfigureUsingDefaultColumn();

            breadcrumbs.Add(new BreadcrumbItem(_localizer["Versions"], _clientUrls.JournalVersionsPage(JournalId), false, icon: DrasalixIcons.Versions));
            breadcrumbs.Add(new BreadcrumbItem(_localizer["Add"], _clientUrls.AddVersionPage(JournalId), false, icon: DrasalixIcons.Add));
            // Breadcrumbs are published only when both the journal and the prepared request
            // loaded; the Journal and Versions crumbs both link to the versions page.
            _breadcrumbService.SetBreadcrumbItems(breadcrumbs);

            var user = (await _authenticationStateProvider.GetAuthenticationStateAsync()).User;
            _redirectToJournalVersionsPageAfterAdd = user.HasPermission("Permissions.Versions.View");
            _userHasAccessToReleaseVersion = user.HasPermission("Permissions.Versions.Release");
        }
        finally
        {
            _isInitialized = true;
        }
    }

    private async Task AddJournalVersion()
    {
        // Routes server-side error responses from the manager into the form so they show next to
        // the inputs.
        void apiExceptionFallback(ApiErrorResponse errorResponse)
        {
            _addVersionFormComponentRef!.ApiExceptionFallback(errorResponse);
        }

        var journalVersionCreated = await _versionsManager.Add(JournalId, _addJournalVersionApiRequest, apiExceptionFallback, CancellationToken);

        // A null result means the add failed; any API error has already gone to the form through
        // the fallback, so the page just stops.
        if (journalVersionCreated is null)
        {
            return;
        }

        _snackbar.Add(_localizer["New journal version has been added"], Severity.Success, options =>
        {
            // The success message is dismissed when the following redirect to the versions list
            // happens.
            options.CloseAfterNavigation = true;
        });

        if (_redirectToJournalVersionsPageAfterAdd)
        {
            _navigationManager.NavigateTo(_clientUrls.JournalVersionsPage(JournalId), new NavigationOptions() { HistoryEntryState = "IgnoreConfirmation" });
        }

        // Resetting the request means that, when no redirect happens, the form re-renders with a
        // blank request ready for another version.
        _addJournalVersionApiRequest = new AddJournalVersionApiRequest();
    }

    private async Task OnAddAndReleaseHandler()
    {
        // Guards against release by users without the Release permission, even if the form still
        // raises the event.
        if (!_userHasAccessToReleaseVersion)
        {
            return;
        }
        void apiExceptionFallback(ApiErrorResponse errorResponse)
        {
            _addVersionFormComponentRef!.ApiExceptionFallback(errorResponse);
        }

        // The version is created first and released second; if the release call fails, the created
        // version stays unreleased and the request is not reset.
        var journalVersionCreated = await _versionsManager.Add(JournalId, _addJournalVersionApiRequest, apiExceptionFallback, CancellationToken);

        if (journalVersionCreated is null)
        {
            return;
        }

        var journalVersionReleased = await _versionsManager.Release(JournalId, journalVersionCreated.Id, apiExceptionFallback, CancellationToken);

        if (journalVersionReleased is null)
        {
            return;
        }

        _snackbar.Add(_localizer["Journal version has been released"], Severity.Success, options =>
        {
            // Unlike a plain add, this message stays visible after navigating to the versions
            // list.
            options.CloseAfterNavigation = false;
        });

        if (_redirectToJournalVersionsPageAfterAdd)
        {
            _navigationManager.NavigateTo(_clientUrls.JournalVersionsPage(JournalId), new NavigationOptions() { HistoryEntryState = "IgnoreConfirmation" });
        }

        _addJournalVersionApiRequest = new AddJournalVersionApiRequest();
    }

    private async Task ConfigureUsingDefaultColumn()
    {
        // Offers the dialog only when the prepared request holds exactly one column named "Task
        // Done?" (ordinal, case-sensitive); for example, two columns, or one named "task done?",
        // return without asking.
        if (_addJournalVersionApiRequest.Columns.Count != 1
            || string.IsNullOrWhiteSpace(_addJournalVersionApiRequest.Columns[0].Name)
            || !_addJournalVersionApiRequest.Columns[0].Name.Equals("Task Done?"))
        {
            return;
        }

        var dialogTitle = _localizer["Use default column"];
        var dialogConfirmMessage = _localizer["Do you want to use deafult column with name '{0}' ?", "Task Done?"];
        var dialogAcceptButtonTitle = _localizer["Use column '{0}'", "Task Done?"];
        var confirmResult = await ConfirmDialog.Create(_dialogService, dialogTitle, dialogConfirmMessage, Color.Success, dialogAcceptButtonTitle);

        if (!confirmResult)
        {
            // Declining leaves the request with zero columns; accepting keeps the single default
            // column untouched.
            _addJournalVersionApiRequest.Columns.Clear();
        }
    }
}
