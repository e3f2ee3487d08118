/*
 * Renders a page for editing one role, picked by the route's roleId: its name, its default flag
 * and a tree of permissions to assign. The render tree is built by hand: BuildRenderTree opens an
 * EditForm, and its content passes through BuildFormContent, BuildCard, BuildTabs and the two tab
 * builders down to BuildPermissionItem for each tree node. Initialization loads the role first and
 * then the permission tree, and building that tree seeds _selectedPermissions from the role's
 * current permissions. Checkbox changes keep _selectedPermissions in step with the tree, and a
 * confirmed valid submit sends the role fields, the selected permission ids and the concurrency
 * stamp to the roles client.
 */
using System.Linq.Expressions;
using Blazored.FluentValidation;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Localization;
using MudBlazor;
using PSC.Blazor.Components.BrowserDetect;
using Prirovan.DigitalLabJournal.Client.Components;
using Prirovan.DigitalLabJournal.Client.Contracts.Consumers;
using Prirovan.DigitalLabJournal.Client.Contracts.Managers;
using Prirovan.DigitalLabJournal.Client.Contracts.Services;
using Prirovan.DigitalLabJournal.Client.Features.Identity.Permissions.Queries.GetPermissions;
using Prirovan.DigitalLabJournal.Client.Features.Identity.Roles.Commands.UpdateRole;
using Prirovan.DigitalLabJournal.Client.Features.Identity.Roles.Queries.GetRoleForEdit;
using Prirovan.DigitalLabJournal.Client.Helpers;
using Prirovan.DigitalLabJournal.Client.Providers;
using Prirovan.DigitalLabJournal.Client.Services;

namespace Prirovan.DigitalLabJournal.Client.Pages.Identity.Roles;

/// <summary>
/// Only authenticated users can reach the page, and the {roleId} route segment binds to RoleId,
/// which both load queries send as the role id.
/// </summary>
[Authorize]
[Route("/identity/roles/EditRole/{roleId}")]
public class EditRole : ComponentBase
{
    /// <summary>
    /// The Icon parameters take raw SVG inner markup, so these four strings are handed to MudBlazor
    /// as they are and nothing else reads them.
    /// </summary>
    private const string RoleTabIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M16 11c1.66 0 2.99-1.34 2.99-3S17.66 5 16 5c-1.66 0-3 1.34-3 3s1.34 3 3 3zm-8 0c1.66 0 2.99-1.34 2.99-3S9.66 5 8 5C6.34 5 5 6.34 5 8s1.34 3 3 3zm0 2c-2.33 0-7 1.17-7 3.5V19h14v-2.5c0-2.33-4.67-3.5-7-3.5zm8 0c-.29 0-.62.02-.97.05 1.16.84 1.970 1.97 1.97 3.45V19h6v-2.5c0-2.33-4.67-3.5-7-3.5z\"/>";
    private const string PermissionsTabIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M22 11V3h-7v3H9V3H2v8h7V8h2v10h4v3h7v-8h-7v3h-2V8h2v3z\"/>";
    private const string CustomPermissionIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M12 4c-4.41 0-8 3.59-8 8s3.59 8 8 8c.28 0 .5-.22.5-.5 0-.16-.08-.28-.14-.35-.41-.46-.63-1.05-.63-1.65 0-1.38 1.12-2.5 2.5-2.5H16c2.21 0 4-1.79 4-4 0-3.86-3.59-7-8-7zm-5.5 9c-.83 0-1.5-.67-1.5-1.5S5.67 10 6.5 10s1.5.67 1.5 1.5S7.33 13 6.5 13zm3-4C8.67 9 8 8.33 8 7.5S8.67 6 9.5 6s1.5.67 1.5 1.5S10.33 9 9.5 9zm5 0c-.83 0-1.5-.67-1.5-1.5S13.67 6 14.5 6s1.5.67 1.5 1.5S15.33 9 14.5 9zm4.5 2.5c0 .83-.67 1.5-1.5 1.5s-1.5-.67-1.5-1.5.67-1.5 1.5-1.5 1.5.67 1.5 1.5z\" opacity=\".3\"/><path d=\"M12 2C6.49 2 2 6.49 2 12s4.49 10 10 10c1.38 0 2.5-1.12 2.5-2.5 0-.61-.23-1.21-.64-1.67-.08-.09-.13-.21-.13-.33 0-.28.22-.5.5-.5H16c3.31 0 6-2.69 6-6 0-4.96-4.49-9-10-9zm4 13h-1.77c-1.38 0-2.5 1.12-2.5 2.5 0 .61.22 1.19.63 1.65.06.07.14.19.14.35 0 .28-.22.5-.5.5-4.410 0-8-3.59-8-8s3.59-8 8-8 8 3.14 8 7c0 2.21-1.79 4-4 4z\"/><circle cx=\"6.5\" cy=\"11.5\" r=\"1.5\"/><circle cx=\"9.5\" cy=\"7.5\" r=\"1.5\"/><circle cx=\"14.5\" cy=\"7.5\" r=\"1.5\"/><circle cx=\"17.5\" cy=\"11.5\" r=\"1.5\"/>";
    private const string SystemPermissionIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M12 1L3 5v6c0 5.55 3.84 10.74 9 12 5.16-1.26 9-6.45 9-12V5l-9-4zm0 10.99h7c-.53 4.12-3.28 7.79-7 8.94V12H5V6.3l7-3.11v8.8z\"/>";

    [Inject] private IRolesClient _rolesClient { get; set; } = default!;
    [Inject] private SnackbarApiExceptionProvider _snackbarApiExceptionProvider { get; set; } = default!;
    [Inject] private IStringLocalizer<EditRole> _localizer { get; set; } = default!;
    [Inject] private NavigationHistory _navigationHistory { get; set; } = default!;
    [Inject] private NavigationManager _navigationManager { get; set; } = default!;
    [Inject] private ISnackbar _snackbar { get; set; } = default!;
    [Inject] private IDialogService _dialogService { get; set; } = default!;
    [Inject] private IBreadcrumbService _breadcrumbService { get; set; } = default!;
    [Inject] private ClientNavigationUrls _clientUrls { get; set; } = default!;
    [Inject] private IAppStateManager _appStateManager { get; set; } = default!;

    /// <summary>
    /// Supplied from the route; it is read only in the two load calls, and the role id in the
    /// update command comes from the loaded role instead.
    /// </summary>
    [Parameter] public string RoleId { get; set; }

    /// <summary>
    /// It starts as an empty instance so the form and the title chip can render before GetRole
    /// finishes; if the load fails it stays empty and the form still shows.
    /// </summary>
    private GetRoleForEditResponse _roleForEdit = new();
    private EditContextApiExceptionFallback? _editContextApiExceptionFallback;
    /// <summary>
    /// Replaced with a new command on every confirmed submit, so no values carry over from an
    /// earlier attempt.
    /// </summary>
    private UpdateRoleCommand _updateRoleCommand = default!;
    /// <summary>
    /// The set the submit turns into SelectedPermissionIds. Entries are matched by Id in
    /// UpdateSelectedValue, so two instances with the same Id are never both present.
    /// </summary>
    private HashSet<PermissionItem> _selectedPermissions = [];
    /// <summary>
    /// The role's currently granted permissions from the server. GetTreeItems consumes it: each
    /// entry is removed once it has been matched to a tree node.
    /// </summary>
    private HashSet<PermissionItem>? _defaultSelectedPermissions;
    /// <summary>
    /// The root nodes handed to the MudTreeView; child nodes hang off each item's Children.
    /// </summary>
    private List<TreeItemData<PermissionItem>> _permissionItems { get; set; } = new();
    private bool _loadingOnDemand;
    private bool _showOnDemand;

    #region Layout
    /// <summary>
    /// The sequence numbers in these builders are fixed literals, so the renderer can match frames
    /// between renders; reusing or computing them would break that diffing.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudText>(0);
        builder.AddComponentParameter(1, "Typo", Typo.h5);
        builder.AddComponentParameter(2, "Color", Color.Primary);
        builder.AddAttribute(3, "ChildContent", (RenderFragment)(title =>
        {
            title.AddContent(4, _localizer["Edit Role"].Value);
            title.AddContent(5, " ");
            title.OpenComponent<MudChip<string>>(6);
            title.AddComponentParameter(7, "Text", "purple");
            title.AddComponentParameter(8, "Color", (Color?)Color.Primary);
            title.AddComponentParameter(9, "Label", (bool?)true);
            // Shows the role name in upper case, with an empty string while the name is null.
            title.AddAttribute(10, "ChildContent", (RenderFragment)(chip => chip.AddContent(11, _roleForEdit.Name?.ToUpper() ?? "")));
            title.CloseComponent();
        }));
        builder.CloseComponent();

        builder.OpenComponent<EditForm>(13);
        builder.AddComponentParameter(14, "Model", _roleForEdit);
        // SubmitForm runs only after the validators inside the form accept the model, which is the
        // EditForm's _roleForEdit.
        builder.AddComponentParameter(15, "OnValidSubmit", EventCallback.Factory.Create<EditContext>(this, SubmitForm));
        // The fragment ignores the EditContext it receives and always renders BuildFormContent.
        builder.AddAttribute(16, "ChildContent", (RenderFragment<EditContext>)(editRoleEditContext => BuildFormContent));
        builder.CloseComponent();
    }

    private void BuildFormContent(RenderTreeBuilder builder)
    {
        builder.OpenComponent<EditContextApiExceptionFallback>(17);
        // Captures the fallback instance so SubmitForm can push server validation errors into the
        // form; the field stays null until the first render.
        builder.AddComponentReferenceCapture(18, value => _editContextApiExceptionFallback = (EditContextApiExceptionFallback)value);
        builder.CloseComponent();

        builder.OpenComponent<FluentValidationValidator>(20);
        builder.CloseComponent();

        builder.OpenComponent<MudHidden>(22);
        // Keeps the loaded concurrency stamp bound to the model; SubmitForm copies
        // _roleForEdit.ConcurrencyStamp into the update command.
        builder.AddComponentParameter(23, "Value", _roleForEdit.ConcurrencyStamp);
        builder.AddComponentParameter(24, "ValueChanged", EventCallback.Factory.Create<string>(this, value => _roleForEdit.ConcurrencyStamp = value));
        builder.CloseComponent();

        builder.OpenComponent<MudCard>(26);
        builder.AddAttribute(27, "ChildContent", (RenderFragment)BuildCard);
        builder.CloseComponent();
    }

    private void BuildCard(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudCardContent>(28);
        builder.AddAttribute(29, "ChildContent", (RenderFragment)(content =>
        {
            content.OpenComponent<MudTabs>(30);
            // KeepPanelsAlive keeps both tab panels rendered, so the role fields and the
            // permission tree keep their state and stay in the form when the user switches tabs.
            content.AddComponentParameter(31, "KeepPanelsAlive", true);
            content.AddComponentParameter(32, "Elevation", 25);
            content.AddComponentParameter(33, "Color", Color.Transparent);
            content.AddComponentParameter(34, "Rounded", true);
            content.AddComponentParameter(35, "PanelClass", "mt-6");
            content.AddAttribute(36, "ChildContent", (RenderFragment)BuildTabs);
            content.CloseComponent();
        }));
        builder.CloseComponent();

        builder.OpenComponent<MudCardActions>(115);
        builder.AddComponentParameter(116, "Class", "pb-4 pl-4");
        builder.AddAttribute(117, "ChildContent", (RenderFragment)(actions =>
        {
            actions.OpenComponent<MudButton>(118);
            // A Submit-type button triggers the EditForm's validation, and only a valid form
            // reaches SubmitForm.
            actions.AddComponentParameter(119, "ButtonType", ButtonType.Submit);
            actions.AddComponentParameter(120, "Variant", Variant.Filled);
            actions.AddComponentParameter(121, "Color", Color.Primary);
            actions.AddComponentParameter(122, "Class", "ml-auto");
            actions.AddComponentParameter(123, "FullWidth", true);
            actions.AddAttribute(124, "ChildContent", (RenderFragment)(button =>
            {
                button.OpenComponent<MudText>(125);
                button.AddAttribute(126, "ChildContent", (RenderFragment)(text => text.AddContent(127, _localizer["Save"].Value)));
                button.CloseComponent();
            }));
            actions.CloseComponent();
        }));
        builder.CloseComponent();

        builder.OpenComponent<MudDivider>(129);
        builder.CloseComponent();

        builder.OpenComponent<MudExpansionPanels>(131);
        builder.AddAttribute(132, "ChildContent", (RenderFragment)(panels =>
        {
            panels.OpenComponent<MudExpansionPanel>(133);
            panels.AddComponentParameter(134, "Text", _localizer["Validation Summary"].Value);
            panels.AddComponentParameter(135, "Expanded", true);
            // Expanded and Disabled together hold the validation summary open so the user can't
            // collapse it.
            panels.AddComponentParameter(136, "Disabled", true);
            panels.AddComponentParameter(137, "HideIcon", true);
            panels.AddAttribute(138, "ChildContent", (RenderFragment)(panel =>
            {
                panel.OpenComponent<MudText>(139);
                panel.AddComponentParameter(140, "Color", Color.Error);
                panel.AddAttribute(141, "ChildContent", (RenderFragment)(text =>
                {
                    text.OpenComponent<ValidationSummary>(142);
                    text.CloseComponent();
                }));
                panel.CloseComponent();
            }));
            panels.CloseComponent();
        }));
        builder.CloseComponent();
    }

    private void BuildTabs(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudTabPanel>(37);
        builder.AddComponentParameter(38, "Text", _localizer["Role"].Value);
        builder.AddComponentParameter(39, "Icon", RoleTabIcon);
        builder.AddAttribute(40, "ChildContent", (RenderFragment)BuildRoleTab);
        builder.CloseComponent();

        builder.OpenComponent<MudTabPanel>(66);
        builder.AddComponentParameter(67, "Text", _localizer["Permissions"].Value);
        builder.AddComponentParameter(68, "Icon", PermissionsTabIcon);
        builder.AddAttribute(69, "ChildContent", (RenderFragment)BuildPermissionsTab);
        builder.CloseComponent();
    }

    private void BuildRoleTab(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudCard>(41);
        builder.AddComponentParameter(42, "Elevation", 25);
        builder.AddAttribute(43, "ChildContent", (RenderFragment)(card =>
        {
            card.OpenComponent<MudCardHeader>(44);
            card.AddAttribute(45, "CardHeaderContent", (RenderFragment)(header =>
            {
                header.OpenComponent<MudText>(46);
                header.AddComponentParameter(47, "Typo", Typo.h6);
                header.AddAttribute(48, "ChildContent", (RenderFragment)(text => text.AddContent(49, _localizer["Edit Role"].Value)));
                header.CloseComponent();
            }));
            card.CloseComponent();

            card.OpenComponent<MudCardContent>(51);
            card.AddAttribute(52, "ChildContent", (RenderFragment)(content =>
            {
                content.OpenComponent<MudTextField<string>>(53);
                content.AddComponentParameter(54, "Label", _localizer["Role Name"].Value);
                content.AddComponentParameter(55, "Variant", Variant.Outlined);
                content.AddComponentParameter(56, "For", (Expression<Func<string>>)(() => _roleForEdit.Name));
                content.AddComponentParameter(57, "Value", _roleForEdit.Name);
                content.AddComponentParameter(58, "ValueChanged", EventCallback.Factory.Create<string>(this, value => _roleForEdit.Name = value));
                content.CloseComponent();

                content.OpenComponent<MudSwitch<bool>>(60);
                content.AddComponentParameter(61, "Label", _localizer["Is Default"].Value);
                content.AddComponentParameter(62, "Color", Color.Info);
                content.AddComponentParameter(63, "Value", _roleForEdit.IsDefault);
                content.AddComponentParameter(64, "ValueChanged", EventCallback.Factory.Create<bool>(this, value => _roleForEdit.IsDefault = value));
                content.CloseComponent();
            }));
            card.CloseComponent();
        }));
        builder.CloseComponent();
    }

    private void BuildPermissionsTab(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudCard>(70);
        builder.AddComponentParameter(71, "Elevation", 25);
        builder.AddAttribute(72, "ChildContent", (RenderFragment)(card =>
        {
            card.OpenComponent<MudCardHeader>(73);
            card.AddAttribute(74, "CardHeaderContent", (RenderFragment)(header =>
            {
                header.OpenComponent<MudText>(75);
                header.AddComponentParameter(76, "Typo", Typo.h6);
                header.AddAttribute(77, "ChildContent", (RenderFragment)(text =>
                {
                    text.AddContent(78, _localizer["Assign permissions to"].Value);
                    text.AddContent(79, " ");
                    text.OpenComponent<MudChip<string>>(80);
                    text.AddComponentParameter(81, "Text", "purple");
                    text.AddComponentParameter(82, "Color", (Color?)Color.Primary);
                    text.AddComponentParameter(83, "Label", (bool?)true);
                    // Unlike the page title, no empty-string fallback is given here, so a null
                    // name simply renders no text in the chip.
                    text.AddAttribute(84, "ChildContent", (RenderFragment)(chip => chip.AddContent(85, _roleForEdit.Name?.ToUpper())));
                    text.CloseComponent();
                }));
                header.CloseComponent();
            }));
            card.CloseComponent();

            card.OpenComponent<MudCardContent>(87);
            card.AddAttribute(88, "ChildContent", (RenderFragment)(content =>
            {
                content.OpenComponent<MudTreeView<PermissionItem>>(89);
                content.AddComponentParameter(90, "Items", (IReadOnlyCollection<TreeItemData<PermissionItem>>)_permissionItems);
                content.AddComponentParameter(91, "SelectionMode", SelectionMode.ToggleSelection);
                // For each node the template's context is the TreeItemData and item is the
                // builder, so BuildPermissionItem draws every node with the same layout.
                content.AddAttribute(92, "ItemTemplate", (RenderFragment<TreeItemData<PermissionItem>>)(context => item => BuildPermissionItem(item, context)));
                content.CloseComponent();
            }));
            card.CloseComponent();
        }));
        builder.CloseComponent();
    }

    private void BuildPermissionItem(RenderTreeBuilder builder, TreeItemData<PermissionItem> context)
    {
        builder.OpenComponent<MudTreeViewItem<PermissionItem>>(93);
        // Children are passed from the TreeItemData, so the template renders recursively down the
        // whole tree.
        builder.AddComponentParameter(94, "Items", context.Children);
        builder.AddComponentParameter(95, "Value", context.Value);
        builder.AddComponentParameter(96, "Expanded", context.Expanded);
        // Expanded state lives on the TreeItemData itself; both this callback and the toggle
        // button write to it, which keeps the two in agreement.
        builder.AddComponentParameter(97, "ExpandedChanged", EventCallback.Factory.Create<bool>(this, value => context.Expanded = value));
        builder.AddAttribute(98, "Content", (RenderFragment)(item =>
        {
            item.OpenComponent<MudTreeViewItemToggleButton>(99);
            item.AddComponentParameter(100, "Visible", context.HasChildren);
            item.AddComponentParameter(101, "Expanded", context.Expanded);
            item.AddComponentParameter(102, "ExpandedChanged", EventCallback.Factory.Create<bool>(this, value => context.Expanded = value));
            item.CloseComponent();

            item.OpenComponent<MudCheckBox<bool>>(104);
            item.AddComponentParameter(105, "Value", context.Selected);
            // The checkbox goes through OnCheckboxChanged instead of the tree's own selection, so
            // _selectedPermissions and any cascade to children are updated in one place.
            item.AddComponentParameter(106, "ValueChanged", EventCallback.Factory.Create<bool>(this, value => OnCheckboxChanged(value, context)));
            item.CloseComponent();

            item.OpenComponent<MudIcon>(108);
            // Value is never null here because GetTreeItems creates every node with a permission,
            // and the flag picks one of two icons.
            item.AddComponentParameter(109, "Icon", context.Value!.IsCustomPermission ? CustomPermissionIcon : SystemPermissionIcon);
            item.CloseComponent();

            item.OpenComponent<MudText>(111);
            item.AddAttribute(112, "ChildContent", (RenderFragment)(text => text.AddContent(113, context.Value!.Name)));
            item.CloseComponent();
        }));
        builder.CloseComponent();
    }
    #endregion

    protected override async Task OnInitializedAsync()
    {
        // The last breadcrumb is marked as the current page.
        _breadcrumbService.SetBreadcrumbItems([
            new BreadcrumbItem(_localizer["Home"], "/"),
            new BreadcrumbItem(_localizer["Identity"], "Identity/roles"),
            new BreadcrumbItem(_localizer["Roles"], "Identity/roles"),
            new BreadcrumbItem(_localizer["Edit Role"], "#", true)
        ]);

        // The role is loaded before the tree so the title and form show the role while the
        // permissions are fetched; the two calls run one after the other, not in parallel.
        await GetRole();
        // _loadingOnDemand has not been set by anything yet, so this passes false.
        await InitializeTree(_loadingOnDemand);
    }
    #region ApiExceptions
    private async Task GetRole()
    {
        // A failed response leaves _roleForEdit as it was and only shows the API errors in a
        // snackbar.
        var response = await _rolesClient.GetRole(new GetRoleForEditQuery { Id = RoleId });

        if (response.IsSuccessStatusCode)
        {
            this._roleForEdit = response.Payload;
        }
        else
        {
            _snackbarApiExceptionProvider.ShowErrors(response.ApiErrorResponse);
        }
    }
    #endregion
    #region Treeview
    private async Task InitializeTree(bool loadingOnDemand)
    {
        // Stores the flag first, so the field matches the mode of the request that is about to be
        // made.
        _loadingOnDemand = loadingOnDemand;
        // PermissionId is left at its default, which asks for the permission list for the role as
        // a whole rather than for one permission's branch.
        var response = await _rolesClient.GetRolePermissions(new GetRolePermissionsForEditQuery { PermissionId = default, RoleId = RoleId, LoadingOnDemand = loadingOnDemand });
        if (response.IsSuccessStatusCode)
        {
            // Must be set before GetTreeItems runs, because that method reads and consumes this
            // set to decide which nodes start checked.
            _defaultSelectedPermissions = response.Payload.SelectedPermissions.ToHashSet();
            _permissionItems = GetTreeItems(response.Payload.RequestedPermissions.ToList());
        }
        else
        {
            _snackbarApiExceptionProvider.ShowErrors(response.ApiErrorResponse);
        }
    }

    /// <summary>
    /// Builds nodes depth first, with each node's children built before the node's own selection is
    /// checked. Example: defaults {A, C} and tree [A(child B), C]; B is built unchecked, A is
    /// checked and removed from defaults, leaving {C}, then C is checked, so _selectedPermissions
    /// ends as {A, C}.
    /// </summary>
    private List<TreeItemData<PermissionItem>> GetTreeItems(List<PermissionItem> permissions)
    {
        var _items = new List<TreeItemData<PermissionItem>>();
        foreach (var permission in permissions)
        {
            var tData = new TreeItemData<PermissionItem> { Value = permission };
            // Only permissions with sub-permissions get a Children list; leaves keep the
            // TreeItemData default, which HasChildren and UpdateSelectionState handle.
            if (permission.Permissions.Any())
            {
                var childTreeItems = GetTreeItems(permission.Permissions);
                tData.Children = childTreeItems;
            }
            // Matching is by Id, not by instance, because the tree and the selected list arrive as
            // separate collections in the response.
            tData.Selected = _defaultSelectedPermissions.Any(o => o.Id.Equals(permission.Id));
            _items.Add(tData);
            if (tData.Selected)
            {
                // Removing the match means a permission Id that appears at more than one node is
                // checked only at the first node tested. Loading does not cascade to children, so
                // the initial checks mirror the server's list exactly.
                _defaultSelectedPermissions.RemoveWhere(x => x.Id == permission.Id);
                UpdateSelectedValue(tData.Selected, permission);
            }
        }
        return _items;
    }

    /// <summary>
    /// Checking a node also checks all its descendants, but unchecking clears only that node and
    /// leaves its children as they were.
    /// </summary>
    public void OnCheckboxChanged(bool selected, TreeItemData<PermissionItem> permissionItem)
    {
        permissionItem.Selected = selected;
        UpdateSelectedValue(selected, permissionItem.Value);
        if (selected)
        {
            UpdateSelectionState(selected, permissionItem.Children);
        }
    }
    /// <summary>
    /// Recursively sets every node under the given list to the same state and records each change
    /// in _selectedPermissions; a null or empty list ends that branch.
    /// </summary>
    public void UpdateSelectionState(bool selected, List<TreeItemData<PermissionItem>>? permissionItems)
    {
        if (permissionItems == null || permissionItems.Count == 0)
            return;
        foreach (var permissionItem in permissionItems)
        {
            permissionItem.Selected = selected;
            UpdateSelectedValue(selected, permissionItem.Value);
            UpdateSelectionState(selected, permissionItem.Children);
        }
    }
    private void UpdateSelectedValue(bool selected, PermissionItem permission)
    {
        // Membership is tested by Id so that a different instance of an already-selected
        // permission counts as present.
        bool alreadySelected = _selectedPermissions.Any(sp => sp.Id == permission.Id);

        if (selected)
        {
            // Adding only when absent keeps one entry per Id even when a parent cascade reaches
            // nodes that are already checked.
            if (!alreadySelected)
            {
                _selectedPermissions.Add(permission);
            }
        }
        else
        {
            if (alreadySelected)
            {
                // Removes by Id rather than by instance, so any entry with that Id is dropped,
                // whichever instance was added.
                _selectedPermissions.RemoveWhere(x => x.Id == permission.Id);
            }
        }
    }
    #endregion

    #region Submit
    private async Task SubmitForm()
    {
        var message = _localizer["Are you sure you want to save this record?"];
        // Nothing is sent unless the user confirms; a cancelled dialog leaves the form and
        // selections untouched.
        var isConfirm = await ConfirmDialog.Create(_dialogService, _localizer["Confirm"], message, Color.Warning, _localizer["Save"]);

        if (isConfirm)
        {
            // Sends only ids, taken from _selectedPermissions rather than from the tree nodes, so
            // the tracked set is what decides the role's permissions.
            var selectedPermissionIdList = _selectedPermissions.Select(p => p.Id).ToList();

            _updateRoleCommand = new UpdateRoleCommand
            {
                Id = _roleForEdit.Id,
                Name = _roleForEdit.Name,
                IsDefault = _roleForEdit.IsDefault,
                SelectedPermissionIds = selectedPermissionIdList,
                ConcurrencyStamp = _roleForEdit.ConcurrencyStamp
            };

            var response = await _rolesClient.UpdateRole(_updateRoleCommand);

            if (response.IsSuccessStatusCode)
            {
                // The success snackbar shows the message string that the server returns in the
                // payload.
                _snackbar.Add(response.Payload!, Severity.Success);
                // Leaves for the roles list only on success; on failure the page stays so the user
                // can correct the form.
                _navigationManager.NavigateTo("identity/roles", false);
            }
            else
            {
                // Field errors go into the form through the captured fallback, skipped if it was
                // never captured, and the snackbar still shows them either way.
                _editContextApiExceptionFallback?.PopulateFormErrors(response.ApiErrorResponse);
                _snackbarApiExceptionProvider.ShowErrors(response.ApiErrorResponse);
            }
        }
    }
    #endregion
}
