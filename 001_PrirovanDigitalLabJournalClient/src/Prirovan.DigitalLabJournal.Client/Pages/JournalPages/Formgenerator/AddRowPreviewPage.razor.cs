/*
 * Renders a form for adding a row to a given journal version. On valid submit it makes no manager
 * call and instead previews the entry. Journal and Version arrive as parameters, and the current
 * user's full name is read once during initialization. Rendering is held back until initialization
 * finishes. A valid submit then runs in a fixed order: it shows a success snackbar, maps the
 * request into a response-shaped row stamped with that name, and opens a dialog listing that
 * single row.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using MudBlazor;
using Prirovan.DigitalLabJournal.Application.JournalRows;
using Prirovan.DigitalLabJournal.Application.JournalRows.AddJournalRow;
using Prirovan.DigitalLabJournal.Application.JournalRows.EditJournalRow;
using Prirovan.DigitalLabJournal.Application.Journals;
using Prirovan.DigitalLabJournal.Application.JournalVersions;
using Prirovan.DigitalLabJournal.Client.Components;
using Prirovan.DigitalLabJournal.Client.Contracts.Managers;
using Prirovan.DigitalLabJournal.Client.Contracts.Services;
using Prirovan.DigitalLabJournal.Client.Helpers;
using Prirovan.DigitalLabJournal.Client.Infrastructure.Journals;
using Prirovan.DigitalLabJournal.Client.Infrastructure.JournalRows;
using Prirovan.DigitalLabJournal.Client.Infrastructure.JournalVersions;
using Prirovan.DigitalLabJournal.Client.Layouts;
using Prirovan.DigitalLabJournal.Client.Pages.JournalPages.Formgenerator.Components;
using Prirovan.DigitalLabJournal.Client.Pages.JournalPages.Tablegenerator.Components;
using Prirovan.DigitalLabJournal.Client.Services;


namespace Prirovan.DigitalLabJournal.Client.Pages.JournalPages.Formgenerator;

/// <summary>
/// The class has no route attribute, so Journal and Version come in as component parameters rather
/// than from URL segments.
/// </summary>
[Authorize(Policy = "Permissions.Versions.View")]
public class AddRowPreviewPage : CancelableComponent
{
    [Inject] private IDialogService _dialogService { get; set; } = default!;
    [Inject] private AuthenticationStateProvider _authenticationStateProvider { get; set; } = default!;
    [Inject] private JournalVersionsMapper _journalVersionsMapper { get; set; } = default!;
    [Inject] private JournalRowsManager _journalRowsManager { get; set; } = default!;
    [Inject] private JournalVersionsManager _journalVersionsManager { get; set; } = default!;
    [Inject] private JournalsManager _journalsManager { get; set; } = default!;
    [Inject] private IStringLocalizer<AddRowPreviewPage> _localizer { get; set; } = default!;
    [Inject] private NavigationHistory _navigationHistory { get; set; } = default!;
    [Inject] private NavigationManager _navigationManager { get; set; } = default!;
    [Inject] private ISnackbar _snackbar { get; set; } = default!;
    [Inject] private IBreadcrumbService _breadcrumbService { get; set; } = default!;
    [Inject] private ClientNavigationUrls _clientUrls { get; set; } = default!;
    [Inject] private IAppStateManager _appStateManager { get; set; } = default!;

    /// <summary>
    /// Either parameter may be null; BuildRenderTree then shows an error alert in place of the
    /// form.
    /// </summary>
    [Parameter] public JournalResponse Journal { get; set; } = default!;
    [Parameter] public JournalVersionResponse Version { get; set; } = default!;

    /// <summary>
    /// Filled from the "FullName" claim; it stays null when the claim is absent, and that null is
    /// what reaches the mapper.
    /// </summary>
    private string _currentUserFullName = default!;

    // For loading purpose.
    private bool _isInitialized;

    /// <summary>
    /// The three branches are mutually exclusive: no journal gives one alert, a journal without a
    /// version gives another, and only both present gives title, header and form.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Nothing is drawn until OnInitializedAsync sets the flag, so the form never appears
        // before the user name has been read.
        if (!_isInitialized) return;

        if (Journal is null)
        {
            builder.OpenComponent<MudAlert>(0);
            builder.AddComponentParameter(1, "Severity", Severity.Error);
            builder.AddComponentParameter(2, "ChildContent", (RenderFragment)(content =>
                content.AddContent(3, _localizer["Journal could not be loaded. Please contact support."].Value)));
            builder.CloseComponent();
        }

        if (Journal is not null && Version is null)
        {
            builder.OpenComponent<MudAlert>(4);
            builder.AddComponentParameter(5, "Severity", Severity.Error);
            builder.AddComponentParameter(6, "ChildContent", (RenderFragment)(content =>
                content.AddContent(7, _localizer["Journal '{0}' has no active version.", Journal.Name].Value)));
            builder.CloseComponent();
        }

        if (Journal is not null && Version is not null)
        {
            builder.OpenComponent<PageTitle>(8);
            builder.AddComponentParameter(9, "ChildContent", (RenderFragment)(content =>
                content.AddContent(10, _localizer["Add entries for Journal '{0}' in Version '{1}'", Journal.QMCode,
                    Version.VersionIndexString].Value)));
            builder.CloseComponent();

            builder.OpenComponent<AddRowHeader>(11);
            builder.AddComponentParameter(12, "Journal", Journal);
            builder.AddComponentParameter(13, "JournalVersion", Version);
            builder.AddComponentParameter(14, "HideBackButton", true);
            builder.CloseComponent();

            builder.OpenComponent<MudContainer>(15);
            builder.AddComponentParameter(16, "MaxWidth", MaxWidth.Small);
            builder.AddComponentParameter(17, "ChildContent", (RenderFragment)(content =>
            {
                content.OpenComponent<AddRowForm>(18);
                content.AddComponentParameter(19, "JournalId", Journal.Id);
                content.AddComponentParameter(20, "ActiveVersion", Version);
                // Creating the callback with this as receiver makes the page re-render after
                // OnValidSubmitHandler completes.
                content.AddComponentParameter(21, "OnValidSubmit",
                    EventCallback.Factory.Create<AddJournalRowApiRequest>(this, OnValidSubmitHandler));
                content.CloseComponent();
            }));
            builder.CloseComponent();
        }
    }

    protected override async Task OnInitializedAsync()
    {
        await base.OnInitializedAsync();
        try
        {
            // The finally block sets the flag even if reading the authentication state throws, so
            // the page still renders rather than staying blank.
            await SetCurrentUserFullName();
        }
        finally
        {
            _isInitialized = true;
        }
    }

    private async Task SetCurrentUserFullName()
    {
        // The claim lookup runs once per component instance; later claim changes are not picked up
        // until the page is recreated.
        var user = (await _authenticationStateProvider.GetAuthenticationStateAsync()).User;

        // It's unlikely that there's no Full Name. But just in case
        _currentUserFullName = user.Claims.FirstOrDefault(c => c.Type == "FullName")?.Value;
    }

    private async Task OnValidSubmitHandler(AddJournalRowApiRequest newRow)
    {
        // The snackbar is queued before mapping, and CloseAfterNavigation removes it once the user
        // leaves the page.
        _snackbar.Add(_localizer["New entry has been added to Journal '{0}'", Journal.Name], Severity.Success,
            options => { options.CloseAfterNavigation = true; });

        // Convert to JournalRowResponse
        JournalRowResponse journalRowResponse = _journalVersionsMapper.Map(newRow, _currentUserFullName);

        // The dialog takes a list, so the single mapped row is wrapped; one submit gives a list
        // with Count 1.
        List<JournalRowResponse> previewRows = new List<JournalRowResponse>();
        previewRows.Add(journalRowResponse);

        // Awaited, so the handler, and the re-render tied to it, finishes only after the dialog
        // call returns.
        await PreviewRowsTableDialog.Create(_dialogService, _localizer, Version, previewRows);
    }
}
