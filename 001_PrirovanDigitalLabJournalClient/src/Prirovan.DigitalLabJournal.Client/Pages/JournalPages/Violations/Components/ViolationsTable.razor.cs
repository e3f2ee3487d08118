/*
 * Shows a list of violations in a Telerik grid with paging, sorting, filtering and multi-row
 * selection, built by hand in BuildRenderTree and its helpers rather than from markup. Row buttons
 * open ViolationReasonDialog for one violation, and a toolbar button opens it for the whole
 * selection. A non-null dialog result is passed to the parent through the EventCallback
 * parameters, so this component never saves anything itself. The parent can also clear the
 * selection, highlight rows by Id and ask the grid to rebind through the public methods at the
 * end.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using MudBlazor;
using System.Threading.Tasks;
using Prirovan.DigitalLabJournal.Application.Violation;
using Prirovan.DigitalLabJournal.Application.Violation.EditViolations;
using Prirovan.DigitalLabJournal.Client.Components;
using Prirovan.DigitalLabJournal.Client.Contracts.Managers;
using Prirovan.DigitalLabJournal.Client.Contracts.Services;
using Prirovan.DigitalLabJournal.Client.Helpers;
using Prirovan.DigitalLabJournal.Client.Layouts;
using Prirovan.DigitalLabJournal.Client.Services;
using Violationx = Prirovan.DigitalLabJournal.Application.Violation.ViolationResponse;
using Telerik.Blazor;
using Telerik.Blazor.Components;


namespace Prirovan.DigitalLabJournal.Client.Pages.JournalPages.Violations.Components;

/// <summary>
/// Holds only view state: paging, selection and highlighted Ids. The parent supplies the data and
/// handles every change through the callbacks.
/// </summary>
public class ViolationsTable : ComponentBase
{
    #region Injections

    [Inject]
    private IStringLocalizer<ViolationsPage> _localizer { get; set; } = null!;

    [Inject]
    private NavigationHistory _navigationHistory { get; set; } = null!;

    [Inject]
    private NavigationManager _navigationManager { get; set; } = null!;

    [Inject]
    private ISnackbar _snackbar { get; set; } = null!;

    [Inject]
    private IDialogService _dialogService { get; set; } = null!;

    [Inject]
    private IBreadcrumbService _breadcrumbService { get; set; }

    [Inject]
    private ClientNavigationUrls _clientUrls { get; set; }

    [Inject]
    private IAppStateManager _appStateManager { get; set; } = null!;

    #endregion

    #region Parameters

    /// <summary>
    /// Passed straight to the grid as its Data. Rows come from this list and are never copied or
    /// filtered here.
    /// </summary>
    [Parameter]
    public List<Violationx> Violations { get; set; }
    /// <summary>
    /// Gets the violation returned by the reset dialog. Its name comes from that dialog's purpose;
    /// this component does not delete anything.
    /// </summary>
    [Parameter] public EventCallback<Violationx> OnDeleteReason { get; set; }
    [Parameter] public EventCallback<Violationx> OnEditReason { get; set; }
    /// <summary>
    /// Gets one request holding the shared reason text and the Ids of all selected violations.
    /// </summary>
    [Parameter] public EventCallback<EditViolationsReasonActionApiRequest> OnGroupAddViolationReason { get; set; }

    #endregion

    #region Variables
    /// <summary>
    /// Set by the reference capture once the grid has rendered. RefreshGrid uses it.
    /// </summary>
    private TelerikGrid<Violationx> _telerikGridRef;
    /// <summary>
    /// Starts at 15, the first fixed entry in _pageSizes, so the pager's size picker matches the
    /// initial page length.
    /// </summary>
    private int _pageSize = 15;
    private int _currentPage = 1;
    /// <summary>
    /// Sizes offered by the pager. The null entry sits alongside the fixed sizes 15, 30 and 50.
    /// </summary>
    private List<int?> _pageSizes = new List<int?>
{
    15,
    30,
    50,
    null
};

    /// <summary>
    /// Ids of rows to mark with the "highlight" class. It is a List, so the same Id can appear more
    /// than once.
    /// </summary>
    private List<Guid> _highlightRows = [];
    /// <summary>
    /// Two-way bound to the grid's SelectedItems. It starts empty, which keeps the group button
    /// disabled.
    /// </summary>
    private IEnumerable<Violationx> _selectedViolations = new List<Violationx>();

    #endregion

    #region Rendering

    /// <summary>
    /// Telerik components expect a TelerikRootComponent ancestor, so one is placed inside this
    /// component's own div, with the grid as its child content.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.OpenComponent<TelerikRootComponent>(1);
        builder.AddAttribute(2, "ChildContent", (RenderFragment)BuildGrid);
        builder.CloseComponent();
        builder.CloseElement();
    }

    private void BuildGrid(RenderTreeBuilder builder)
    {
        builder.OpenComponent<TelerikGrid<Violationx>>(0);
        builder.AddComponentParameter(1, "Pageable", true);
        builder.AddComponentParameter(2, "Sortable", true);
        builder.AddComponentParameter(3, "Groupable", false);
        builder.AddComponentParameter(4, "Reorderable", false);
        builder.AddComponentParameter(5, "Resizable", true);
        builder.AddComponentParameter(6, "FilterMode", GridFilterMode.FilterMenu);
        builder.AddComponentParameter(7, "EditMode", GridEditMode.None);
        // The cast is needed because AddComponentParameter takes object, and the grid's Data
        // parameter is typed as IEnumerable.
        builder.AddComponentParameter(8, "Data", (IEnumerable<Violationx>)Violations);
        // Called by the grid for each row it draws. It lets OnRowRender set CSS classes from the
        // current highlight list and care state.
        builder.AddComponentParameter(9, "OnRowRender", (Action<GridRowRenderEventArgs>)OnRowRender);
        builder.AddComponentParameter(10, "SelectionMode", GridSelectionMode.Multiple);
        // Each value is paired with its Changed callback, which writes back to the field. Without
        // that, the next re-render would pass the old field value and undo the user's paging or
        // selection.
        builder.AddComponentParameter(11, "PageSize", _pageSize);
        builder.AddComponentParameter(12, "PageSizeChanged", EventCallback.Factory.Create<int>(this, value => _pageSize = value));
        builder.AddComponentParameter(13, "Page", _currentPage);
        builder.AddComponentParameter(14, "PageChanged", EventCallback.Factory.Create<int>(this, value => _currentPage = value));
        builder.AddComponentParameter(15, "SelectedItems", _selectedViolations);
        builder.AddComponentParameter(16, "SelectedItemsChanged", EventCallback.Factory.Create<IEnumerable<Violationx>>(this, value => _selectedViolations = value));
        builder.AddAttribute(17, "GridSettings", (RenderFragment)BuildGridSettings);
        builder.AddAttribute(18, "GridToolBarTemplate", (RenderFragment)BuildToolBar);
        builder.AddAttribute(19, "GridColumns", (RenderFragment)BuildColumns);
        // The capture only stores the grid instance. Rebind is called through it later.
        builder.AddComponentReferenceCapture(20, reference => _telerikGridRef = (TelerikGrid<Violationx>)reference);
        builder.CloseComponent();
    }

    private void BuildGridSettings(RenderTreeBuilder builder)
    {
        // Puts the pager above the grid with a typed page-number input, five page buttons and the
        // page sizes from _pageSizes.
        builder.OpenComponent<GridPagerSettings>(0);
        builder.AddComponentParameter(1, "InputType", PagerInputType.Input);
        builder.AddComponentParameter(2, "PageSizes", _pageSizes);
        builder.AddComponentParameter(3, "ButtonCount", 5);
        builder.AddComponentParameter(4, "Adaptive", true);
        builder.AddComponentParameter(5, "Position", PagerPosition.Top);
        builder.CloseComponent();
    }

    private void BuildToolBar(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudButton>(0);
        builder.AddComponentParameter(1, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, ShowGroupAddViolationsReasonDialog));
        builder.AddComponentParameter(2, "Size", MudBlazor.Size.Large);
        builder.AddComponentParameter(3, "Variant", MudBlazor.Variant.Outlined);
        builder.AddComponentParameter(4, "Color", Color.Success);
        // The button is disabled only when the selection is known to be empty. If
        // _selectedViolations were null, null == false gives false and the button stays enabled.
        builder.AddComponentParameter(5, "Disabled", _selectedViolations?.Any() == false);
        builder.AddAttribute(6, "ChildContent", (RenderFragment)(contentBuilder =>
        {
            contentBuilder.OpenComponent<MudIcon>(0);
            contentBuilder.AddComponentParameter(1, "Icon", DrasalixIcons.Add);
            contentBuilder.CloseComponent();
            contentBuilder.AddMarkupContent(2, " ");
            // The region gives BuildText its own sequence-number range, so its internal numbers
            // starting at 0 cannot clash with the icon's.
            contentBuilder.OpenRegion(3);
            BuildText(contentBuilder, _localizer["Group add violation reason"].Value);
            contentBuilder.CloseRegion();
        }));
        builder.CloseComponent();
    }

    private void BuildColumns(RenderTreeBuilder builder)
    {
        // A row is selected only by clicking its checkbox, and there is no select-all box, so each
        // row must be ticked one by one.
        builder.OpenComponent<GridCheckboxColumn>(0);
        builder.AddComponentParameter(1, "CheckBoxOnlySelection", true);
        builder.AddComponentParameter(2, "SelectAll", false);
        builder.CloseComponent();

        builder.OpenComponent<GridColumn>(3);
        builder.AddComponentParameter(4, "Width", "200px");
        builder.AddComponentParameter(5, "Title", _localizer["Journal QM-Code"].Value);
        // Templated columns receive the row as object. The `as` cast plus null propagation renders
        // an empty cell instead of throwing if the row or its AggregatedData is null.
        builder.AddAttribute(6, "Template", (RenderFragment<object>)(context => templateBuilder =>
        {
            var violation = context as Violationx;
            BuildText(templateBuilder, violation?.AggregatedData?.JournalQMCode);
        }));
        builder.CloseComponent();

        builder.OpenComponent<GridColumn>(7);
        builder.AddComponentParameter(8, "Width", "150px");
        builder.AddComponentParameter(9, "Title", _localizer["Version Index"].Value);
        builder.AddAttribute(10, "Template", (RenderFragment<object>)(context => templateBuilder =>
        {
            var violation = context as Violationx;
            BuildText(templateBuilder, violation?.AggregatedData?.VersionIndex);
        }));
        builder.CloseComponent();

        builder.OpenComponent<GridColumn>(11);
        builder.AddComponentParameter(12, "Width", "150px");
        builder.AddComponentParameter(13, "Title", _localizer["Took Care Of This"].Value);
        builder.AddAttribute(14, "Template", (RenderFragment<object>)(context => templateBuilder =>
        {
            var violation = context as Violationx;
            // Only an explicit true shows "Yes". Both false and a null value show "No".
            LocalizedString tookCareOfThis = violation?.TookCareOfThis == true ? _localizer["Yes"] : _localizer["No"];
            BuildText(templateBuilder, tookCareOfThis.Value);
        }));
        builder.CloseComponent();

        // Occurrence and Description are bound by property-name strings. Renaming those properties
        // on the response type needs a matching change here.
        builder.OpenComponent<GridColumn>(15);
        builder.AddComponentParameter(16, "Width", "150px");
        builder.AddComponentParameter(17, "Field", "Occurrence");
        builder.AddComponentParameter(18, "Title", _localizer["Occurrence"].Value);
        // The quoted dots and colon stay literal whatever the culture. A value shows as two-digit
        // day.month.year, then 24-hour hours:minutes.
        builder.AddComponentParameter(19, "DisplayFormat", "{0:dd'.'MM'.'yy HH':'mm}");
        builder.CloseComponent();

        builder.OpenComponent<GridColumn>(20);
        builder.AddComponentParameter(21, "Field", "Description");
        builder.AddComponentParameter(22, "Title", _localizer["Description"].Value);
        builder.CloseComponent();

        builder.OpenComponent<GridColumn>(23);
        builder.AddComponentParameter(24, "Width", "200px");
        builder.AddComponentParameter(25, "Title", _localizer["Updated by"].Value);
        builder.AddAttribute(26, "Template", (RenderFragment<object>)(context => templateBuilder =>
        {
            var violation = context as Violationx;
            BuildText(templateBuilder, violation?.AggregatedData?.UpdatedByName);
        }));
        builder.CloseComponent();

        builder.OpenComponent<GridColumn>(27);
        builder.AddComponentParameter(28, "Width", "150px");
        builder.AddComponentParameter(29, "Filterable", false);
        builder.AddComponentParameter(30, "TextAlign", (ColumnTextAlign?)ColumnTextAlign.Center);
        builder.AddComponentParameter(31, "Groupable", false);
        // Action column. Filtering and grouping are turned off for it because it shows buttons,
        // not a data value.
        builder.AddAttribute(32, "Template", (RenderFragment<object>)(context => templateBuilder =>
        {
            var violation = context as Violationx;
            templateBuilder.OpenComponent<AuthorizeView>(0);
            templateBuilder.AddComponentParameter(1, "Policy", "Permissions.Violations.Edit");
            // The buttons render only for users who satisfy the "Permissions.Violations.Edit"
            // policy. With no NotAuthorized content, other users see an empty cell.
            templateBuilder.AddAttribute(2, "ChildContent", (RenderFragment<AuthenticationState>)(authenticationState => actionsBuilder =>
                BuildActionButtons(actionsBuilder, violation)));
            templateBuilder.CloseComponent();
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// Three buttons follow the care state. Reset and Show reason are enabled only once the
    /// violation is taken care of, and Take care only while it is not. A disabled button's tooltip
    /// explains why.
    /// </summary>
    private void BuildActionButtons(RenderTreeBuilder builder, Violationx violation)
    {
        // `== false` is false for a null violation or a null flag, so in those cases Reset stays
        // enabled.
        BuildActionButton(builder, 0,
                          violation?.TookCareOfThis == false ? _localizer["The violation has not been taken care"] : _localizer["Reset"],
                          DrasalixIcons.Close, violation?.TookCareOfThis == false, Color.Warning,
                          () => ShowResetViolationReasonDialog(violation));

        builder.AddMarkupContent(1, " ");

        // Take care opens the edit dialog. It is disabled only when TookCareOfThis is exactly
        // true.
        BuildActionButton(builder, 2,
                          violation?.TookCareOfThis == true ? _localizer["The violation is already taken care"] : _localizer["Take care"],
                          DrasalixIcons.Check, violation?.TookCareOfThis == true, Color.Success,
                          () => ShowEditViolationReasonDialog(violation));

        builder.AddMarkupContent(3, " ");

        BuildActionButton(builder, 4,
                          violation?.TookCareOfThis == false ? _localizer["The violation has not been taken care"] : _localizer["Show reason"],
                          DrasalixIcons.Eye, violation?.TookCareOfThis == false, Color.Default,
                          () => ShowViolationReasonDialog(violation));
    }

    /// <summary>
    /// Wraps a MudIconButton in a MudTooltip. The tooltip shows even when the button is disabled,
    /// which is where the explanatory texts appear.
    /// </summary>
    private void BuildActionButton(RenderTreeBuilder builder, int sequence, string tooltip, string icon, bool disabled, Color color, Func<Task> onClick)
    {
        // Each call opens a region at the caller's sequence (0, 2 or 4). This lets the three
        // buttons reuse the inner sequence numbers 0 to 7 without clashing in the diff.
        builder.OpenRegion(sequence);
        builder.OpenComponent<MudTooltip>(0);
        builder.AddComponentParameter(1, "Text", tooltip);
        builder.AddAttribute(2, "ChildContent", (RenderFragment)(tooltipBuilder =>
        {
            tooltipBuilder.OpenComponent<MudIconButton>(0);
            tooltipBuilder.AddComponentParameter(1, "Size", MudBlazor.Size.Small);
            tooltipBuilder.AddComponentParameter(2, "Variant", MudBlazor.Variant.Outlined);
            tooltipBuilder.AddComponentParameter(3, "Class", "mr-1");
            tooltipBuilder.AddComponentParameter(4, "Icon", icon);
            tooltipBuilder.AddComponentParameter(5, "Disabled", disabled);
            tooltipBuilder.AddComponentParameter(6, "Color", color);
            // The Func<Task> is awaited by the event callback, so the dialog task finishes before
            // the component re-renders.
            tooltipBuilder.AddComponentParameter(7, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, onClick));
            tooltipBuilder.CloseComponent();
        }));
        builder.CloseComponent();
        builder.CloseRegion();
    }

    /// <summary>
    /// Takes object so strings, numbers and nulls can go through one path. A null renders as empty
    /// text.
    /// </summary>
    private static void BuildText(RenderTreeBuilder builder, object content)
    {
        builder.OpenComponent<MudText>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(textBuilder => textBuilder.AddContent(0, content)));
        builder.CloseComponent();
    }

    #endregion

    /// <summary>
    /// Builds the row's CSS class in two steps, and the order matters. A highlighted row that is
    /// taken care of ends as "disable-checkbox highlight". A row that is only taken care of gets
    /// "disable-checkbox " prefixed to whatever Class already held.
    /// </summary>
    private void OnRowRender(GridRowRenderEventArgs gridRowRenderEventArgs)
    {
        var violation = gridRowRenderEventArgs.Item as Violationx;

        // Any() returns early on an empty list before the linear Contains scan.
        if (_highlightRows.Any() && violation != null && _highlightRows.Contains(violation.Id))
        {
            gridRowRenderEventArgs.Class = "highlight";
        }

        if (violation?.TookCareOfThis == true)
        {
            gridRowRenderEventArgs.Class = "disable-checkbox " + gridRowRenderEventArgs.Class;
        }
    }

    /// <summary>
    /// Opens the dialog as a warning confirmation with flags (false, true, false). A non-null
    /// result is forwarded to OnDeleteReason, and a null result does nothing.
    /// </summary>
    private async Task ShowResetViolationReasonDialog(Violationx violation)
    {
        LocalizedString message = _localizer["Are you sure you want to reset the following violation reason?"];

        var parameter = await ViolationReasonDialog.Create(_dialogService, _localizer["Reset violation confirmation"],
                                                           message, Color.Warning, _localizer["Reset"], false, true, false, violation);

        if (parameter != null)
        {
            await OnDeleteReason.InvokeAsync(parameter);
        }
    }

    /// <summary>
    /// View-only dialog with no confirm text and flags (false, false, true). Its result is
    /// discarded, so nothing reaches the parent.
    /// </summary>
    private async Task ShowViolationReasonDialog(Violationx violation)
    {
        LocalizedString message = _localizer["Violation reason or action:"];

        await ViolationReasonDialog.Create(_dialogService, _localizer["Violation reason or action"],
                                                           message, Color.Default, null, false, false, true, violation);

    }

    /// <summary>
    /// Edit dialog with flags (true, false, false). Only a non-null result goes to OnEditReason.
    /// </summary>
    private async Task ShowEditViolationReasonDialog(Violationx violation)
    {
        LocalizedString message = _localizer["Please enter a violation reason or action:"];

        var parameter = await ViolationReasonDialog.Create(_dialogService, _localizer["Add violation reason or action"],
                                                           message, Color.Success, _localizer["Submit"], true, false, false, violation);

        if (parameter != null)
        {
            await OnEditReason.InvokeAsync(parameter);
        }
    }

    /// <summary>
    /// Uses the same dialog settings as the single edit. Only ReasonAction is taken from the result
    /// and paired with the Ids of the selected rows.
    /// </summary>
    private async Task ShowGroupAddViolationsReasonDialog()
    {
        LocalizedString message = _localizer["Please enter a reason or action for all selected violations:"];

        // There is no single row here, so a new empty violation is passed as the dialog's item.
        var parameter = await ViolationReasonDialog.Create(_dialogService, _localizer["Add violation reason or action"],
                                                           message, Color.Success, _localizer["Submit"], true, false, false, new Violationx());

        if (parameter != null)
        {
            // The Ids are projected lazily from _selectedViolations. That is fine here because the
            // field is only replaced after the callback has been awaited.
            EditViolationsReasonActionApiRequest editViolationsReasonActionApiRequest = new()
            {
                ReasonAction = parameter.ReasonAction,
                ViolationIds = _selectedViolations.Select(x => x.Id)
            };

            await OnGroupAddViolationReason.InvokeAsync(editViolationsReasonActionApiRequest);

            // Reset only after a non-null result, so a dialog that returns null keeps the
            // selection.
            _selectedViolations = new List<Violationx>();
        }
    }

    /// <summary>
    /// Replaces the selection with a new empty list. On the next render the grid gets no selected
    /// items and the group button is disabled.
    /// </summary>
    public void ClearSelectedViolations()
    {
        _selectedViolations = new List<Violationx>();
    }

    /// <summary>
    /// Asks the grid to reprocess its Data, for example after the parent changed the list or the
    /// highlight Ids.
    /// </summary>
    public void RefreshGrid()
    {
        _telerikGridRef.Rebind();
    }

    /// <summary>
    /// Does not re-render on its own. It takes effect when rows are next drawn, for example after
    /// RefreshGrid.
    /// </summary>
    public void AddHighlightRow(Guid violationId)
    {
        _highlightRows.Add(violationId);
    }

    /// <summary>
    /// List.Remove drops only the first match. An Id added twice and removed once stays
    /// highlighted.
    /// </summary>
    public void RemoveHighlightRow(Guid violationId)
    {
        _highlightRows.Remove(violationId);
    }

    /// <summary>
    /// Removes every highlighted Id at once. Like the other highlight methods, it shows up on the
    /// next row render.
    /// </summary>
    public void ClearHighlightRows()
    {
        _highlightRows.Clear();
    }
}
