/*
 * Renders one user's permissions as a multi-select tree, where each node shows a checkbox, an icon
 * and a name. On initialization it fetches the user's permissions and puts the selected ones into
 * a working set, which it reports through SelectedPersmissionsChanged, and into a shadow set. It
 * then builds the tree recursively, marking each node whose Id is still in the shadow set.
 * Checkbox changes update the node's flag and the working set in place, always matching by Id.
 * Checking a node also checks all of its descendants, while unchecking affects only that node.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Localization;
using MudBlazor;
using Prirovan.DigitalLabJournal.Client.Contracts.Consumers;
using Prirovan.DigitalLabJournal.Client.Contracts.Managers;
using Prirovan.DigitalLabJournal.Client.Contracts.Services;
using Prirovan.DigitalLabJournal.Client.Features.Identity.Permissions.Queries.GetPermissions;
using Prirovan.DigitalLabJournal.Client.Features.Identity.Users.Queries.GetUserPermissions;
using Prirovan.DigitalLabJournal.Client.Helpers;
using Prirovan.DigitalLabJournal.Client.Services;
using Prirovan.DigitalLabJournal.CrossCutting;

namespace Prirovan.DigitalLabJournal.Client.Pages.Identity.Users;

public class UsersPermissionsTreeView : ComponentBase
{
    /// <summary>
    /// SVG markup given to MudIcon for nodes whose IsCustomPermission is true.
    /// </summary>
    private const string CustomPermissionIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M12 4c-4.41 0-8 3.59-8 8s3.59 8 8 8c.28 0 .5-.22.5-.5 0-.16-.08-.28-.14-.35-.41-.46-.63-1.05-.63-1.65 0-1.38 1.12-2.5 2.5-2.5H16c2.21 0 4-1.790 4-4 0-3.86-3.59-7-8-7zm-5.5 9c-.83 0-1.5-.67-1.5-1.5S5.67 10 6.5 10s1.5.67 1.5 1.5S7.33 13 6.5 13zm3-4C8.67 9 8 8.33 8 7.5S8.67 6 9.5 6s1.5.67 1.5 1.5S10.33 9 9.5 9zm5 0c-.83 0-1.5-.67-1.5-1.5S13.67 6 14.5 6s1.5.67 1.5 1.5S15.33 9 14.5 9zm4.5 2.5c0 .83-.67 1.5-1.5 1.5s-1.5-.67-1.5-1.5.67-1.5 1.5-1.5 1.5.67 1.5 1.5z\" opacity=\".3\"/><path d=\"M12 2C6.49 2 2 6.49 2 12s4.49 10 10 10c1.38 0 2.5-1.12 2.5-2.5 0-.61-.23-1.21-.64-1.67-.08-.09-.13-.21-.13-.33 0-.28.22-.5.5-.5H16c3.31 0 6-2.69 6-6 0-4.96-4.49-9-10-9zm4 13h-1.77c-1.38 0-2.5 1.12-2.5 2.5 0 .61.22 1.19.63 1.65.06.07.14.19.14.35 0 .28-.22.5-.5.5-4.41 0-8-3.59-8-8s3.59-8 8-8 8 3.14 8 7c0 2.21-1.79 4-4 4z\"/><circle cx=\"6.5\" cy=\"11.5\" r=\"1.5\"/><circle cx=\"9.5\" cy=\"7.5\" r=\"1.5\"/><circle cx=\"14.5\" cy=\"7.5\" r=\"1.5\"/><circle cx=\"17.5\" cy=\"11.5\" r=\"1.5\"/>";

    /// <summary>
    /// SVG markup given to MudIcon for nodes whose IsCustomPermission is false.
    /// </summary>
    private const string StandardPermissionIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M12 1L3 5v6c0 5.55 3.84 10.74 9 12 5.16-1.26 9-6.45 9-12V5l-9-4zm0 10.99h7c-.53 4.12-3.28 7.79-7 8.94V12H5V6.3l7-3.11v8.8z\"/>";

    /// <summary>
    /// Working set of checked permissions, always matched by Id rather than by object equality.
    /// InitializeTree replaces it with a new set, and checkbox handlers then add to it and remove
    /// from it in place.
    /// </summary>
    [Parameter]
    public HashSet<PermissionItem> SelectedPersmissions { get; set; } = [];

    [Parameter]
    public string UserId { get; set; }

    [Parameter]
    public EventCallback<HashSet<PermissionItem>> SelectedPersmissionsChanged { get; set; }

    [Parameter]
    public EventCallback<ApiErrorResponse> OnApiErrorThrows { get; set; }

    [Inject]
    private IPermissionsClient _permissionsClient { get; set; }

    [Inject]
    private IUsersClient _usersClient { get; set; }

    /// <summary>
    /// Root nodes of the tree. Each node carries its children, selected flag and expanded state,
    /// which the item template both reads and writes.
    /// </summary>
    private List<TreeItemData<PermissionItem>> _permissionItems { get; set; } = [];

    [Inject]
    private IStringLocalizer<UsersPermissionsTreeView> _localizer { get; set; }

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

    /// <summary>
    /// Sent to the query as LoadingOnDemand. The first load passes this field's default, false.
    /// </summary>
    private bool _loadingOnDemand;
    /// <summary>
    /// Shadow copy of the server's selected set, used by GetTreeItems to mark nodes. Each matched
    /// Id is removed once its node has been marked.
    /// </summary>
    private HashSet<PermissionItem> _defaultSelectedPermissions;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Draws a divider above the tree. The tree renders every node through RenderTreeItem
        // instead of a default template.
        builder.OpenComponent<MudDivider>(0);
        builder.CloseComponent();
        builder.AddMarkupContent(1, "\r\n");
        builder.OpenComponent<MudTreeView<PermissionItem>>(2);
        builder.AddComponentParameter(3, "Items", _permissionItems);
        builder.AddComponentParameter(4, "SelectionMode", SelectionMode.MultiSelection);
        builder.AddComponentParameter(5, "ItemTemplate", (RenderFragment<TreeItemData<PermissionItem>>)RenderTreeItem);
        builder.CloseComponent();
    }

    /// <summary>
    /// Expanded state is stored on the TreeItemData itself. Both the item and its toggle button
    /// write back to context.Expanded, so expansion survives re-renders.
    /// </summary>
    private RenderFragment RenderTreeItem(TreeItemData<PermissionItem> context) => itemBuilder =>
    {
        itemBuilder.OpenComponent<MudTreeViewItem<PermissionItem>>(6);
        itemBuilder.AddComponentParameter(7, "Items", context.Children);
        itemBuilder.AddComponentParameter(8, "Value", context.Value);
        itemBuilder.AddComponentParameter(9, "Expanded", context.Expanded);
        itemBuilder.AddComponentParameter(10, "ExpandedChanged", EventCallback.Factory.Create<bool>(this, value => { context.Expanded = value; }));
        itemBuilder.AddComponentParameter(11, "Content", (RenderFragment)(contentBuilder =>
        {
            contentBuilder.OpenComponent<MudTreeViewItemToggleButton>(12);
            // The expand toggle is shown only for nodes that have children.
            contentBuilder.AddComponentParameter(13, "Visible", context.HasChildren);
            contentBuilder.AddComponentParameter(14, "Expanded", context.Expanded);
            contentBuilder.AddComponentParameter(15, "ExpandedChanged", EventCallback.Factory.Create<bool>(this, value => { context.Expanded = value; }));
            contentBuilder.CloseComponent();
            contentBuilder.AddMarkupContent(16, "\r\n                ");
            contentBuilder.OpenComponent<MudCheckBox<bool>>(17);
            contentBuilder.AddComponentParameter(18, "Value", context.Selected);
            // The checkbox reflects context.Selected, and its changes go to OnCheckboxChanged
            // rather than through the tree's own selection handling.
            contentBuilder.AddComponentParameter(19, "ValueChanged", EventCallback.Factory.Create<bool>(this, value => { OnCheckboxChanged(value, context); }));
            contentBuilder.CloseComponent();
            contentBuilder.AddMarkupContent(20, "\r\n                ");
            contentBuilder.OpenComponent<MudIcon>(21);
            contentBuilder.AddComponentParameter(22, "Icon", context.Value.IsCustomPermission ? CustomPermissionIcon : StandardPermissionIcon);
            contentBuilder.CloseComponent();
            contentBuilder.AddMarkupContent(23, "\r\n                ");
            contentBuilder.OpenComponent<MudText>(24);
            contentBuilder.AddAttribute(25, "ChildContent", (RenderFragment)(textBuilder =>
            {
                textBuilder.AddContent(26, context.Value.Name);
            }));
            contentBuilder.CloseComponent();
        }));
        itemBuilder.CloseComponent();
    };

    protected override async Task OnInitializedAsync()
    {
        await base.OnInitializedAsync();
        await InitializeTree(_loadingOnDemand);
    }

    private bool _showOnDemand;

    private async Task InitializeTree(bool loadingOnDemand)
    {
        // The shadow set is reset first, so a failed request leaves nothing for a later tree build
        // to match.
        _defaultSelectedPermissions = [];
        _loadingOnDemand = loadingOnDemand;
        var response = await _usersClient.GetUserPermissions(new GetUserPermissionsQuery() { UserId = UserId, LoadingOnDemand = _loadingOnDemand });
        if (response.IsSuccessStatusCode)
        {
            // The shadow set must be filled before GetTreeItems runs, because it is the only
            // source that GetTreeItems uses to mark nodes.
            _defaultSelectedPermissions = response.Payload.SelectedPermissions.ToHashSet();
            SelectedPersmissions = response.Payload.SelectedPermissions.ToHashSet();
            // The parent is notified before the tree is built. GetTreeItems adds to the working
            // set only Ids that are missing, and after the assignment above no server-selected Id
            // is missing.
            await SelectedPersmissionsChanged.InvokeAsync(SelectedPersmissions);
            _permissionItems = GetTreeItems(response.Payload.RequestedPermissions.ToList());
        }
        else
        {
            // On failure, _permissionItems and SelectedPersmissions keep their previous contents.
            await OnApiErrorThrows.InvokeAsync(response.ApiErrorResponse);
        }
    }

    /// <summary>
    /// Builds the tree depth-first, creating a node's children before deciding whether the node
    /// itself is selected. A node is selected when its Id is still in the shadow set at the moment
    /// it is visited.
    /// </summary>
    private List<TreeItemData<PermissionItem>> GetTreeItems(List<PermissionItem> permissions)
    {
        var myRoot = new List<TreeItemData<PermissionItem>>();
        foreach (var permission in permissions)
        {
            var treeItem = new TreeItemData<PermissionItem> { Value = permission, };
            if (permission.Permissions.Any())
            {
                var child = GetTreeItems(permission.Permissions);
                treeItem.Children = child;
            }

            treeItem.Selected = _defaultSelectedPermissions.Any(o => o.Id.Equals(permission.Id));
            myRoot.Add(treeItem);

            if (!treeItem.Selected)
            {
                continue;
            }
            // Removes the matched Id from the shadow set. If Id 5 appears in two places, only the
            // node visited first is marked, and the later node stays unchecked.
            _defaultSelectedPermissions.RemoveWhere(x => x.Id == permission.Id);
            UpdateSelectedValue(treeItem.Selected, permission);
        }

        return myRoot;
    }

    /// <summary>
    /// Example: checking A, whose children are B and C, where C has child D, selects A, B, C and D
    /// and adds all four to the working set. Unchecking A afterwards removes only A, and B, C and D
    /// stay checked.
    /// </summary>
    public void OnCheckboxChanged(bool selected, TreeItemData<PermissionItem> permissionItem)
    {
        permissionItem.Selected = selected;
        UpdateSelectedValue(selected, permissionItem.Value);

        if (!selected)
        {
            return;
        }
        UpdateSelectionState(selected, permissionItem.Children);

    }

    /// <summary>
    /// Recursively sets every descendant to the given state. A null or empty child list ends the
    /// recursion.
    /// </summary>
    public void UpdateSelectionState(bool selected, List<TreeItemData<PermissionItem>> permissionItems)
    {
        if (permissionItems is null || permissionItems.Count == 0)
        {
            return;
        }
        foreach (var childTreeItem in permissionItems)
        {
            childTreeItem.Selected = selected;
            UpdateSelectedValue(selected, childTreeItem.Value);
            UpdateSelectionState(selected, childTreeItem.Children);
        }
    }

    /// <summary>
    /// Compares by Id, so a different instance with the same Id counts as present. Adding skips an
    /// Id that is already present, and removing drops every entry with that Id.
    /// </summary>
    private void UpdateSelectedValue(bool selected, PermissionItem permission)
    {
        var isPresent = SelectedPersmissions.Any(sp => sp.Id == permission.Id);
        if (selected)
        {
            if (isPresent)
            {
                return;
            }

            SelectedPersmissions.Add(permission);
            return;
        }

        if (!isPresent)
        {
            return;
        }

        SelectedPersmissions.RemoveWhere(x => x.Id == permission.Id);
    }
}
