/*
 * Blazor page that lists one journal's versions and controls whether adding, editing/releasing and
 * deleting a version is allowed. On initialization it loads the journal and then its versions,
 * computes three button-disabled flags from the journal's lock state and the newest version, and
 * sets the breadcrumb trail. Rendering waits until loading has finished, then shows a header plus
 * either a compact or a full versions table depending on the app-wide small-screen state. The page
 * re-renders whenever that state changes. The edit and delete handlers navigate to pages for the
 * newest version's id captured during configuration.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using MudBlazor;
using Prirovan.DigitalLabJournal.Application.JournalVersions;
using Prirovan.DigitalLabJournal.Application.Journals;
using Prirovan.DigitalLabJournal.Client.Components;
using Prirovan.DigitalLabJournal.Client.Contracts.Managers;
using Prirovan.DigitalLabJournal.Client.Contracts.Services;
using Prirovan.DigitalLabJournal.Client.Helpers;
using Prirovan.DigitalLabJournal.Client.Infrastructure.JournalVersions;
using Prirovan.DigitalLabJournal.Client.Infrastructure.Journals;
using Prirovan.DigitalLabJournal.Client.Layouts;
using Prirovan.DigitalLabJournal.Client.Pages.JournalPages.Versions.Components;
using Prirovan.DigitalLabJournal.Client.Services;

namespace Prirovan.DigitalLabJournal.Client.Pages.JournalPages.Versions;

/// <summary>
/// Both attributes apply, so the user must satisfy both policies to open the page.
/// </summary>
[Authorize(Policy = "Permissions.Versions")]
[Authorize(Policy = "Permissions.Versions.View")]
[Route("/journals/{JournalId:guid}/versions")]
public class VersionsPage : CancelableComponent
{
    private JournalResponse _journal;
    private List<JournalVersionResponse> _journalVersions;
    /// <summary>
    /// Id of the version with the highest VersionIndex, set by both configure methods; it stays
    /// Guid.Empty when there are no versions, and in that case both flags that guard its use are
    /// true.
    /// </summary>
    private Guid _lastVersionId;
    private bool _isInitialized;

    /// <summary>
    /// All three flags start disabled, so nothing is enabled before the configure methods have run.
    /// </summary>
    private bool _disableAddVersionButton = true;
    private bool _disableReleaseAndEditVersionButton = true;
    private bool _disableDeleteVersionButton = true;

    [Inject]
    private IStringLocalizer<VersionsPage> _localizer { get; set; }

    [Inject]
    private JournalsManager _journalsManager { get; set; }

    [Inject]
    private JournalVersionsManager _versionsManager { get; set; }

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
    public Guid JournalId { get; set; }

    /// <summary>
    /// True when at least one version exists; evaluated at render time, after the versions have
    /// been loaded.
    /// </summary>
    private bool _journalHasPreviousVersion => _journalVersions.Any();

    protected override async Task OnInitializedAsync()
    {
        await base.OnInitializedAsync();
        try
        {
            _journal = await _journalsManager.Get(JournalId, CancellationToken);

            // For a missing journal, loading stops before subscribing, loading versions or setting
            // breadcrumbs; the finally block still marks the page initialized, and rendering then
            // draws nothing.
            if (_journal == null)
            {
                return;
            }

            // Paired with the unsubscription in Dispose.
            _appStateManager.IsSmallScreenChanged += OnIsSmallScreenChanged;

            List<BreadcrumbItem> breadcrumbs = new List<BreadcrumbItem>()
            {
                new BreadcrumbItem(_localizer["Journals"], _clientUrls.JournalListPage(), false, DrasalixIcons.Journal)
            };

            breadcrumbs.Add(new BreadcrumbItem(_journal.Name, _clientUrls.JournalVersionsPage(JournalId), false, DrasalixIcons.Journal));

            _journalVersions = await _versionsManager.GetAll(JournalId, CancellationToken);

            // These calls read _journalVersions, so they must run after GetAll.
            ConfigureDisableAddVersionButton();
            ConfigureDisableEditOrReleaseVersionButton();
            ConfigureDisableDeleteVersionButton();

            _breadcrumbService.SetBreadcrumbItems(breadcrumbs);
        }
        finally
        {
            _isInitialized = true;
        }
    }

    private void HandleOnAdd(JournalResponse context)
    {
        // The flag is checked again here because the header can still raise OnAdd.
        if (_disableAddVersionButton)
        {
            return;
        }

        _navigationManager.NavigateTo(_clientUrls.AddVersionPage(JournalId));
    }

    private void ConfigureDisableAddVersionButton()
    {
        // A locked journal, or any version without a ReleasedOn value, blocks adding. For example,
        // versions 1 (released) and 2 (unreleased) disable the button until version 2 is released.
        if (_journal.IsLocked || _journalVersions.Any(o => o.ReleasedOn == null))
        {
            _disableAddVersionButton = true;
            return;
        }

        _disableAddVersionButton = false;
    }

    private void ConfigureDisableEditOrReleaseVersionButton()
    {
        if (_journal.IsLocked)
        {
            _disableReleaseAndEditVersionButton = true;
            return;
        }

        // MaxBy yields null for an empty list, which the next check handles.
        var lastVersion = _journalVersions.MaxBy(o => o.VersionIndex);

        if (lastVersion == null)
        {
            _disableReleaseAndEditVersionButton = true;
            return;
        }

        _lastVersionId = lastVersion.Id;

        // An unreleased newest version can always be edited or released; a released one only if it
        // is flagged EditableVersion.
        if (lastVersion.ReleasedOn == null)
        {
            _disableReleaseAndEditVersionButton = false;
            return;
        }

        _disableReleaseAndEditVersionButton = !lastVersion.EditableVersion;
    }

    private void ConfigureDisableDeleteVersionButton()
    {
        if (_journal.IsLocked)
        {
            _disableDeleteVersionButton = true;
            return;
        }

        var lastVersion = _journalVersions.MaxBy(o => o.VersionIndex);

        if (lastVersion == null)
        {
            _disableDeleteVersionButton = true;
            return;
        }

        _lastVersionId = lastVersion.Id;

        // Deletion depends only on the newest version's DelitableVersion flag once the journal is
        // unlocked.
        _disableDeleteVersionButton = !lastVersion.DelitableVersion;
    }

    private void HandleOnEdit()
    {
        if (_disableReleaseAndEditVersionButton)
        {
            return;
        }

        // The callback carries no row, so edit always targets the newest version.
        _navigationManager.NavigateTo(_clientUrls.EditVersionPage(JournalId, _lastVersionId));
    }

    private void HandleOnDelete()
    {
        if (_disableDeleteVersionButton)
        {
            return;
        }

        _navigationManager.NavigateTo(_clientUrls.DeleteVersionPage(JournalId, _lastVersionId));
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Renders nothing while loading or when the journal was not found.
        if (!_isInitialized || _journal == null)
        {
            return;
        }

        // Sequence numbers are fixed constants per source position, which Blazor's diffing relies
        // on; keep them unique and stable when editing this method.
        builder.OpenComponent<PageTitle>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(titleBuilder =>
        {
            titleBuilder.AddContent(2, _localizer["Journal-Versions for '{0}'", _journal.QMCode].Value);
        }));
        builder.CloseComponent();

        builder.OpenElement(3, "div");
        builder.AddAttribute(4, "class", "mb-4");
        builder.OpenComponent<VersionsHeader>(5);
        builder.AddComponentParameter(6, "Journal", _journal);
        builder.AddComponentParameter(7, "DisableAddVersionButton", _disableAddVersionButton);
        builder.AddComponentParameter(8, "JournalHasPreviousVersion", _journalHasPreviousVersion);
        builder.AddComponentParameter(9, "OnAdd", EventCallback.Factory.Create<JournalResponse>(this, HandleOnAdd));
        builder.CloseComponent();
        builder.CloseElement();

        // The return ensures that only one of the two tables is rendered.
        if (_appStateManager.IsSmallScreen)
        {
            builder.OpenComponent<SmallVersionsTable>(10);
            builder.AddComponentParameter(11, "Journal", _journal);
            builder.AddComponentParameter(12, "JournalVersions", _journalVersions);
            builder.AddComponentParameter(13, "OnEdit", EventCallback.Factory.Create(this, HandleOnEdit));
            builder.AddComponentParameter(14, "OnDelete", EventCallback.Factory.Create(this, HandleOnDelete));
            builder.CloseComponent();
            return;
        }

        builder.OpenComponent<VersionsTable>(15);
        builder.AddComponentParameter(16, "Journal", _journal);
        builder.AddComponentParameter(17, "JournalVersions", _journalVersions);
        builder.AddComponentParameter(18, "OnEdit", EventCallback.Factory.Create(this, HandleOnEdit));
        builder.AddComponentParameter(19, "OnDelete", EventCallback.Factory.Create(this, HandleOnDelete));
        builder.CloseComponent();
    }

    private void OnIsSmallScreenChanged(object obj, EventArgs nav)
    {
        // Re-running the render picks the table that matches the new screen size.
        StateHasChanged();
    }

    public override void Dispose()
    {
        // Removing a handler that was never added, as happens when the journal was not found, has
        // no effect.
        _appStateManager.IsSmallScreenChanged -= OnIsSmallScreenChanged;
        base.Dispose();
    }
}
