/*
 * Shows a filterable list of violations whose two filters, "tookcareof" and "occurrence", live in
 * the page's query string. Each parameter set copies the query values into private fields and
 * reloads the list through the violations manager. Header filter changes only navigate to a new
 * URL, and that navigation triggers the reload. Table callbacks call the manager to edit, delete
 * or group-edit reasons, then patch the matching in-memory entries instead of refetching, adjust
 * row highlighting for the active filter, clear the selection and redraw the grid.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using MudBlazor;
using Prirovan.DigitalLabJournal.Application.Violation;
using Prirovan.DigitalLabJournal.Application.Violation.EditViolation;
using Prirovan.DigitalLabJournal.Application.Violation.EditViolations;
using Prirovan.DigitalLabJournal.Client.Components;
using Prirovan.DigitalLabJournal.Client.Contracts.Managers;
using Prirovan.DigitalLabJournal.Client.Contracts.Services;
using Prirovan.DigitalLabJournal.Client.Helpers;
using Prirovan.DigitalLabJournal.Client.Infrastructure.Violations;
using Prirovan.DigitalLabJournal.Client.Layouts;
using Prirovan.DigitalLabJournal.Client.Pages.JournalPages.Violations.Components;
using Prirovan.DigitalLabJournal.Client.Services;

namespace Prirovan.DigitalLabJournal.Client.Pages.JournalPages.Violations;

/// <summary>
/// Both policies must be satisfied, because stacked Authorize attributes are combined rather than
/// alternatives.
/// </summary>
[Authorize(Policy = "Permissions.Violations")]
[Authorize(Policy = "Permissions.Violations.View")]
[Route("/violations")]
public class ViolationsPage : CancelableComponent
{
    [Inject]
    private IStringLocalizer<ViolationsPage> _localizer { get; set; }

    [Inject]
    private ViolationsManager _violationsManager { get; set; }

    [Inject]
    private NavigationManager _navigationManager { get; set; }

    [Inject]
    private NavigationHistory _navigationHistory { get; set; }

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

    /// <summary>
    /// Bound from the query string; a missing or unparsable value leaves it null, which means no
    /// filter on this field.
    /// </summary>
    [SupplyParameterFromQuery(Name = "tookcareof")]
    public bool? TookCareOf { get; set; }

    [SupplyParameterFromQuery(Name = "occurrence")]
    public DateTime? Occurrence { get; set; }

    /// <summary>
    /// Working copies of the query filters handed to the header and used by every fetch, so a
    /// refresh reuses the last applied filters.
    /// </summary>
    private bool? _tookCareOf;
    private DateTimeOffset? _occurrenceAfter;

    /// <summary>
    /// Starts empty so the table can render before the first fetch completes; the table gets this
    /// same list, so in-place edits show after a grid refresh.
    /// </summary>
    private List<ViolationResponse> _violations = new();

    private bool _isInitialized;
    /// <summary>
    /// Filled by the reference capture during rendering, so it is null until the table has rendered
    /// once.
    /// </summary>
    private ViolationsTable? _violationsTableRef;

    /// <summary>
    /// Sequence numbers are fixed literals so Blazor's diffing can match each frame across renders;
    /// keep them unique and unchanged when editing.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<PageTitle>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(titleBuilder => titleBuilder.AddContent(2, _localizer["Violations"].Value)));
        builder.CloseComponent();

        builder.OpenComponent<ViolationsHeader>(3);
        builder.AddComponentParameter(4, "TookCareOf", _tookCareOf);
        builder.AddComponentParameter(5, "TookCareOfChanged", EventCallback.Factory.Create<bool?>(this, TookCareOfChangedHandler));
        builder.AddComponentParameter(6, "OccurrenceAfter", _occurrenceAfter);
        builder.AddComponentParameter(7, "OccurrenceAfterChanged", EventCallback.Factory.Create<DateTimeOffset?>(this, OccurrenceAfterChangedHandler));
        builder.AddComponentParameter(8, "OnRefresh", EventCallback.Factory.Create(this, OnRefreshHandler));
        builder.CloseComponent();

        builder.OpenComponent<ViolationsTable>(9);
        builder.AddComponentParameter(10, "Violations", _violations);
        builder.AddComponentParameter(11, "OnDeleteReason", EventCallback.Factory.Create<ViolationResponse>(this, OnDeleteReasonHandler));
        builder.AddComponentParameter(12, "OnEditReason", EventCallback.Factory.Create<ViolationResponse>(this, OnEditReasonHandler));
        builder.AddComponentParameter(13, "OnGroupAddViolationReason", EventCallback.Factory.Create<EditViolationsReasonActionApiRequest>(this, OnGroupAddViolationReasonHandler));
        // Captures the rendered table instance so handlers can clear selection, change highlights
        // and force a redraw.
        builder.AddComponentReferenceCapture(14, value => _violationsTableRef = (ViolationsTable)value);
        builder.CloseComponent();
    }

    protected override async Task OnParametersSetAsync()
    {
        await base.OnParametersSetAsync();
        _tookCareOf = TookCareOf;
        // The DateTime to DateTimeOffset conversion applies the local offset unless the value's
        // Kind is Utc, so an unspecified query time is read as local time.
        _occurrenceAfter = Occurrence == null ? null : (DateTimeOffset)Occurrence.Value;
        // Highlights and selection refer to rows of the list about to be replaced, so they are
        // cleared before the new fetch.
        _violationsTableRef?.ClearHighlightRows();
        _violationsTableRef?.ClearSelectedViolations();
        _violations = await _violationsManager.GetAll(tookCareOf: _tookCareOf, occurrenceAfter: _occurrenceAfter, cancellationToken: CancellationToken);
    }

    protected override async Task OnInitializedAsync()
    {
        await base.OnInitializedAsync();
        // Built with the raw query values; in Blazor this runs once per component instance, so
        // later filter navigation that reuses the page does not rebuild the breadcrumb.
        _breadcrumbService.SetBreadcrumbItems(new List<BreadcrumbItem>
        {
            new(_localizer["Violations"], _clientUrls.ViolationsBaseUrlListPage(TookCareOf, Occurrence), false, DrasalixIcons.Violation)
        });
    }

    /// <summary>
    /// Reloads with the current filters without navigating, resetting highlights and selection like
    /// a parameter change does.
    /// </summary>
    private async Task OnRefreshHandler()
    {
        _violationsTableRef?.ClearHighlightRows();
        _violationsTableRef?.ClearSelectedViolations();
        _violations = await _violationsManager.GetAll(tookCareOf: _tookCareOf, occurrenceAfter: _occurrenceAfter, cancellationToken: CancellationToken);
    }

    private async Task OnGroupAddViolationReasonHandler(EditViolationsReasonActionApiRequest editViolationsReasonActionApiRequest)
    {
        var editedViolations = await _violationsManager.EditGroupReasons(editViolationsReasonActionApiRequest, CancellationToken);
        // A null result leaves the list, highlights and selection untouched.
        if (editedViolations == null) return;

        // Picks the loaded rows whose Id appears in the server result; ToList takes a snapshot
        // before the entries are mutated.
        foreach (var violation in _violations.Where(x => editedViolations.Select(y => y.Id).Contains(x.Id)).ToList())
        {
            // Each field repeats the lookup by Id; the filter above guarantees a match, so the
            // false fallback is not reached here.
            var tookCareOfThis = editedViolations.FirstOrDefault(x => x.Id == violation.Id)?.TookCareOfThis ?? false;
            var reasonAction = editedViolations.FirstOrDefault(x => x.Id == violation.Id)?.ReasonAction;
            var updatedOn = editedViolations.FirstOrDefault(x => x.Id == violation.Id)?.UpdatedOn;
            var updatedById = editedViolations.FirstOrDefault(x => x.Id == violation.Id)?.UpdatedById;
            var updatedByName = editedViolations.FirstOrDefault(x => x.Id == violation.Id)?.AggregatedData.UpdatedByName;
            UpdateViolation(violation, tookCareOfThis, reasonAction, updatedOn, updatedById, updatedByName);
        }

        // With the filter at true, edited rows lose highlighting; with it at false, they gain it;
        // with no filter, highlighting is unchanged.
        if (_tookCareOf.HasValue)
            if (_tookCareOf.Value)
                editedViolations.ForEach(violation => _violationsTableRef.RemoveHighlightRow(violation.Id));
            else
                editedViolations.ForEach(violation => _violationsTableRef.AddHighlightRow(violation.Id));

        _violationsTableRef.ClearSelectedViolations();
        _violationsTableRef.RefreshGrid();
    }

    /// <summary>
    /// value?.DateTime drops the offset, and a null value removes the parameter from the URL; the
    /// reload happens in OnParametersSetAsync after navigation.
    /// </summary>
    private async Task OccurrenceAfterChangedHandler(DateTimeOffset? value)
    {
        var uri = _navigationManager.GetUriWithQueryParameter("occurrence", value?.DateTime);
        _navigationManager.NavigateTo(uri);
    }

    /// <summary>
    /// Only rewrites the URL; the fetch follows through OnParametersSetAsync, and null removes the
    /// parameter.
    /// </summary>
    private void TookCareOfChangedHandler(bool? value)
    {
        var uri = _navigationManager.GetUriWithQueryParameter("tookcareof", value);
        _navigationManager.NavigateTo(uri);
    }

    private async Task OnDeleteReasonHandler(ViolationResponse violation)
    {
        var editedViolation = await _violationsManager.DeleteReason(violation.Id, CancellationToken);
        if (editedViolation == null) return;
        UpdateViolation(violation, editedViolation.TookCareOfThis, editedViolation.ReasonAction, editedViolation.UpdatedOn, editedViolation.UpdatedById, editedViolation.AggregatedData.UpdatedByName);

        // The mapping is the reverse of the edit handlers: with the filter at false the row loses
        // highlighting, with it at true the row gains it.
        if (_tookCareOf.HasValue)
            if (!_tookCareOf.Value)
                _violationsTableRef.RemoveHighlightRow(violation.Id);
            else
                _violationsTableRef.AddHighlightRow(violation.Id);

        _violationsTableRef.ClearSelectedViolations();
        _violationsTableRef.RefreshGrid();
    }

    private async Task OnEditReasonHandler(ViolationResponse violation)
    {
        // Sends the reason already held on the row object, so the table is expected to have set
        // violation.ReasonAction before raising this callback.
        var editedViolation = await _violationsManager.EditReason(new EditViolationReasonActionApiRequest { ViolationId = violation.Id, ReasonAction = violation.ReasonAction }, CancellationToken);
        if (editedViolation == null) return;
        UpdateViolation(violation, editedViolation.TookCareOfThis, editedViolation.ReasonAction, editedViolation.UpdatedOn, editedViolation.UpdatedById, editedViolation.AggregatedData.UpdatedByName);

        if (_tookCareOf.HasValue)
            if (_tookCareOf.Value)
                _violationsTableRef.RemoveHighlightRow(violation.Id);
            else
                _violationsTableRef.AddHighlightRow(violation.Id);

        _violationsTableRef.ClearSelectedViolations();
        _violationsTableRef.RefreshGrid();
    }

    /// <summary>
    /// Mutates the shared response object in place; because the table holds the same instances,
    /// RefreshGrid is enough to show the change.
    /// </summary>
    private void UpdateViolation(ViolationResponse violation, bool tookCareOfThis, string? reasonAction, DateTimeOffset? updatedOn, Guid? updatedById, string updatedByName)
    {
        violation.TookCareOfThis = tookCareOfThis;
        violation.ReasonAction = reasonAction;
        violation.UpdatedOn = updatedOn;
        violation.UpdatedById = updatedById;
        violation.AggregatedData.UpdatedByName = updatedByName;
    }
}
