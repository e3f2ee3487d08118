/*
 * Displays a list of groups in a paged, sortable Telerik grid and attaches per-row actions: a
 * QR-code dialog for everyone, an edit link gated by the edit permission, and a delete button
 * gated by the delete permission. Group data arrives from the parent through Groups; the component
 * holds only paging state and a grid reference. Deletion is two-step: a confirmation dialog runs
 * here, and only a confirmed choice is passed upward via OnDeleteGroup, leaving the actual removal
 * to the parent. Reset lets the parent force the grid to rebind after it changes the data.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using MudBlazor;
using Telerik.Blazor;
using Telerik.Blazor.Components;
using Prirovan.DigitalLabJournal.Application.Groups;
using Prirovan.DigitalLabJournal.Client.Components;
using Prirovan.DigitalLabJournal.Client.Contracts.Managers;
using Prirovan.DigitalLabJournal.Client.Contracts.Services;
using Prirovan.DigitalLabJournal.Client.Helpers;
using Prirovan.DigitalLabJournal.Client.Layouts;
using Prirovan.DigitalLabJournal.Client.Services;

namespace Prirovan.DigitalLabJournal.Client.Pages.JournalPages.Groups.Components;

public class GroupsTable : CancelableComponent
{
    [Inject] private IStringLocalizer<GroupsPage> _localizer { get; set; } = null!;

    [Inject] private NavigationHistory _navigationHistory { get; set; } = null!;

    [Inject] private NavigationManager _navigationManager { get; set; } = null!;

    [Inject] private ISnackbar _snackbar { get; set; } = null!;

    [Inject] private IDialogService _dialogService { get; set; } = null!;

    [Inject] private IBreadcrumbService _breadcrumbService { get; set; } = null!;

    [Inject] private ClientNavigationUrls _clientUrls { get; set; } = null!;

    [Inject] private IAppStateManager _appStateManager { get; set; } = null!;

    /// <summary>
    /// Handed to the grid as its data source; the grid applies sorting, filtering and paging to
    /// this list itself.
    /// </summary>
    [Parameter] public List<GroupResponse>? Groups { get; set; }

    /// <summary>
    /// Invoked only after the user confirms deletion, carrying the row's GroupResponse.
    /// </summary>
    [Parameter] public EventCallback<GroupResponse> OnDeleteGroup { get; set; }

    /// <summary>
    /// Starts at 15, the first entry of _pageSizes, so the pager's size selector opens on an
    /// existing option.
    /// </summary>
    private int _pageSize = 15;

    /// <summary>
    /// Grid pages are 1-based; this is kept in sync through PageChanged so the page survives
    /// rerenders of this component.
    /// </summary>
    private int _currentPage = 1;

    /// <summary>
    /// The null entry is Telerik's option for showing all rows on one page.
    /// </summary>
    private List<int?> _pageSizes =
    [
        15,
        30,
        50,
        null
    ];

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        // TelerikRootComponent wraps the grid so Telerik popups such as the filter menu have a
        // root to render into.
        builder.OpenComponent<TelerikRootComponent>(1);
        builder.AddAttribute(2, "ChildContent", (RenderFragment)(root =>
        {
            root.OpenComponent<TelerikGrid<GroupResponse>>(3);
            root.AddComponentParameter(4, "Pageable", true);
            root.AddComponentParameter(5, "Sortable", true);
            root.AddComponentParameter(6, "Groupable", false);
            root.AddComponentParameter(7, "Reorderable", true);
            root.AddComponentParameter(8, "Resizable", true);
            root.AddComponentParameter(9, "FilterMode", GridFilterMode.FilterMenu);
            root.AddComponentParameter(10, "EditMode", GridEditMode.None);
            root.AddComponentParameter(11, "Data", (IEnumerable<GroupResponse>?)Groups);
            root.AddComponentParameter(12, "PageSize", _pageSize);
            // Two-way binding: the grid reports a new page size and the field stores it, so the
            // next render passes the same value back instead of resetting to 15.
            root.AddComponentParameter(13, "PageSizeChanged", EventCallback.Factory.Create<int>(this, value => _pageSize = value));
            root.AddComponentParameter(14, "Page", _currentPage);
            root.AddComponentParameter(15, "PageChanged", EventCallback.Factory.Create<int>(this, value => _currentPage = value));
            root.AddAttribute(16, "GridSettings", (RenderFragment)(settings =>
            {
                settings.OpenComponent<GridPagerSettings>(17);
                settings.AddComponentParameter(18, "InputType", PagerInputType.Input);
                settings.AddComponentParameter(19, "PageSizes", _pageSizes);
                settings.AddComponentParameter(20, "ButtonCount", 5);
                settings.AddComponentParameter(21, "Adaptive", true);
                settings.AddComponentParameter(22, "Position", PagerPosition.Top);
                settings.CloseComponent();
            }));
            // Three columns: two bound by property name, and an unbound actions column rendered
            // from a template.
            root.AddAttribute(23, "GridColumns", (RenderFragment)(columns =>
            {
                columns.OpenComponent<GridColumn>(24);
                // Field is a property name string resolved by the grid, so renaming the
                // GroupResponse property requires changing this text too.
                columns.AddComponentParameter(25, "Field", "Name");
                columns.AddComponentParameter(26, "Title", _localizer["Group Name"].Value);
                columns.CloseComponent();
                columns.AddMarkupContent(27, "\r\n                ");

                columns.OpenComponent<GridColumn>(28);
                columns.AddComponentParameter(29, "Field", "DepartmentName");
                columns.AddComponentParameter(30, "Title", _localizer["Department Name"].Value);
                columns.CloseComponent();
                columns.AddMarkupContent(31, "\r\n                ");

                columns.OpenComponent<GridColumn>(32);
                // Fixed width and no filtering, since this column holds buttons rather than data.
                columns.AddComponentParameter(33, "Width", "295px");
                columns.AddComponentParameter(34, "Filterable", false);
                columns.AddComponentParameter(35, "TextAlign", (ColumnTextAlign?)ColumnTextAlign.Center);
                columns.AddComponentParameter(36, "Groupable", false);
                columns.AddAttribute(37, "Template", (RenderFragment<object>)(context => actions =>
                {
                    // The column template receives each row as object; the cast recovers the
                    // GroupResponse that the button closures below capture per row.
                    var group = context as GroupResponse;

                    actions.OpenComponent<MudTooltip>(38);
                    actions.AddComponentParameter(39, "Text", _localizer["Journals group QR-Code"].Value);
                    actions.AddAttribute(40, "ChildContent", (RenderFragment)(tooltip =>
                    {
                        tooltip.OpenComponent<MudIconButton>(41);
                        tooltip.AddComponentParameter(42, "Size", Size.Small);
                        tooltip.AddComponentParameter(43, "Variant", Variant.Outlined);
                        tooltip.AddComponentParameter(44, "Class", "mr-1");
                        tooltip.AddComponentParameter(45, "Icon", DrasalixIcons.QRCode);
                        tooltip.AddComponentParameter(46, "Color", Color.Default);
                        // The lambda captures this row's group, so each QR button opens the dialog
                        // for its own row.
                        tooltip.AddComponentParameter(47, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OpenQrCodeDialog(group!)));
                        tooltip.CloseComponent();
                    }));
                    actions.CloseComponent();
                    actions.AddMarkupContent(48, "\r\n\r\n                        ");

                    // Each AuthorizeView evaluates its own policy, so edit and delete buttons can
                    // appear independently of each other.
                    actions.OpenComponent<AuthorizeView>(49);
                    actions.AddComponentParameter(50, "Policy", "Permissions.Groups.Edit");
                    actions.AddAttribute(51, "ChildContent", (RenderFragment<AuthenticationState>)(editGroupContext => authorized =>
                    {
                        authorized.OpenComponent<MudTooltip>(52);
                        authorized.AddComponentParameter(53, "Text", _localizer["Edit Group"].Value);
                        authorized.AddAttribute(54, "ChildContent", (RenderFragment)(tooltip =>
                        {
                            tooltip.OpenComponent<MudIconButton>(55);
                            // Uses Href rather than OnClick, so editing is plain navigation to the
                            // URL built from the group's Id.
                            tooltip.AddComponentParameter(56, "Href", (string)_clientUrls.EditGroupPage(group!.Id));
                            tooltip.AddComponentParameter(57, "Size", Size.Small);
                            tooltip.AddComponentParameter(58, "Variant", Variant.Outlined);
                            tooltip.AddComponentParameter(59, "Class", "mr-1");
                            tooltip.AddComponentParameter(60, "Icon", DrasalixIcons.Edit);
                            tooltip.AddComponentParameter(61, "Color", Color.Warning);
                            tooltip.CloseComponent();
                        }));
                        authorized.CloseComponent();
                    }));
                    actions.CloseComponent();
                    actions.AddMarkupContent(62, "\r\n\r\n                        ");

                    actions.OpenComponent<AuthorizeView>(63);
                    actions.AddComponentParameter(64, "Policy", "Permissions.Groups.Delete");
                    actions.AddAttribute(65, "ChildContent", (RenderFragment<AuthenticationState>)(deleteGroupContext => authorized =>
                    {
                        authorized.OpenComponent<MudTooltip>(66);
                        authorized.AddComponentParameter(67, "Text", _localizer["Delete Group"].Value);
                        authorized.AddAttribute(68, "ChildContent", (RenderFragment)(tooltip =>
                        {
                            tooltip.OpenComponent<MudIconButton>(69);
                            // Opens a confirmation first; deletion is never requested directly
                            // from the click.
                            tooltip.AddComponentParameter(70, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OpenDeleteGroupDialog(group!)));
                            tooltip.AddComponentParameter(71, "Size", Size.Small);
                            tooltip.AddComponentParameter(72, "Variant", Variant.Outlined);
                            tooltip.AddComponentParameter(73, "Class", "mr-1");
                            tooltip.AddComponentParameter(74, "Icon", DrasalixIcons.Delete);
                            tooltip.AddComponentParameter(75, "Color", Color.Error);
                            tooltip.CloseComponent();
                        }));
                        authorized.CloseComponent();
                    }));
                    actions.CloseComponent();
                }));
                columns.CloseComponent();
            }));
            // The expandable detail row gets only the group's name, which GroupsTableDetail
            // receives as a parameter.
            root.AddAttribute(76, "DetailTemplate", (RenderFragment<GroupResponse>)(context => detail =>
            {
                var c = context;
                detail.OpenComponent<GroupsTableDetail>(77);
                detail.AddComponentParameter(78, "GroupName", c.Name);
                detail.CloseComponent();
            }));
            // Stores the grid instance during rendering; _telerikGridRef is assigned only after
            // the first render, which Reset depends on.
            root.AddComponentReferenceCapture(79, value => _telerikGridRef = (TelerikGrid<GroupResponse>)value);
            root.CloseComponent();
        }));
        builder.CloseComponent();
        builder.CloseElement();
    }

    /// <summary>
    /// Builds localized dialog texts, awaits the user's choice, and forwards the group to the
    /// parent only on a true result.
    /// </summary>
    private async Task OpenDeleteGroupDialog(GroupResponse group)
    {
        var title = _localizer["Delete Group"];
        // The group name fills the {0} placeholder; for a group named "Chem A" the message reads
        // "Do you want to delete group with name 'Chem A' ?".
        var message = _localizer["Do you want to delete group with name '{0}' ?", group.Name];
        var yes = _localizer["Delete"];
        // Color.Error and the "Delete" label style the confirm button as destructive.
        var result = await ConfirmDialog.Create(_dialogService, title, message, Color.Error, yes);

        if (result)
        {
            await OnDeleteGroup.InvokeAsync(group);
        }
    }

    /// <summary>
    /// Awaited so the click handler completes only once the dialog call returns.
    /// </summary>
    private async Task OpenQrCodeDialog(GroupResponse group)
    {
        await GroupQrCodeDialog.Create(_dialogService, group);
    }

    /// <summary>
    /// Filled by the reference capture above; stays unset until the grid has rendered.
    /// </summary>
    private TelerikGrid<GroupResponse> _telerikGridRef = null!;

    /// <summary>
    /// Asks the grid to re-read its data, for example after the parent edits the Groups list in
    /// place; calling it before the first render finds no grid reference.
    /// </summary>
    public void Reset()
    {
        _telerikGridRef.Rebind();
    }
}
