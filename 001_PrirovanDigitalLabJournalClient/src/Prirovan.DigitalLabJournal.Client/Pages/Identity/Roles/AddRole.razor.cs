/*
 * Builds a create-role page. On initialization it sets the breadcrumbs, fetches the permission
 * hierarchy and turns it into nested tree items. As the user checks boxes, the chosen permissions
 * are collected in a set, and their Ids are sent with the create-role command. Checkbox changes go
 * through OnCheckboxChanged. It marks the node, adds or removes the node's permission by Id, and
 * when checking, cascades to every descendant. A failed fetch or create shows its errors on the
 * form and in a snackbar. A successful create shows the returned message and goes back to the role
 * list.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Blazored.FluentValidation;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.Extensions.Localization;
using MudBlazor;
using Prirovan.DigitalLabJournal.Client.Contracts.Consumers;
using Prirovan.DigitalLabJournal.Client.Contracts.Managers;
using Prirovan.DigitalLabJournal.Client.Contracts.Services;
using Prirovan.DigitalLabJournal.Client.Helpers;
using Prirovan.DigitalLabJournal.Client.Providers;
using Prirovan.DigitalLabJournal.Client.Services;
using Prirovan.DigitalLabJournal.Client.Features.Identity.Roles.Commands.CreateRole;
using Prirovan.DigitalLabJournal.Client.Features.Identity.Permissions.Queries.GetPermissions;

namespace Prirovan.DigitalLabJournal.Client.Pages.Identity.Roles
{
    [Authorize]
    public partial class AddRole
    {
        /// <summary>
        /// This defaults to false, so the first tree load in OnInitializedAsync requests
        /// permissions with LoadingOnDemand set to false.
        /// </summary>
        private bool _loadingOnDemand;
        /// <summary>
        /// Both failure paths dereference this with the null-forgiving operator, so it must be
        /// assigned before a failed response is handled.
        /// </summary>
        private EditContextApiExceptionFallback? _editContextApiExceptionFallback;
        private bool _showOnDemand;

        [Inject]
        private IPermissionsClient _permissionsClient { get; set; } = null!;

        [Inject]
        private IRolesClient _rolesClient { get; set; } = null!;

        [Inject]
        private SnackbarApiExceptionProvider _snackbarApiExceptionProvider { get; set; } = null!;

        [Inject]
        private IStringLocalizer<AddRole> _localizer { get; set; } = null!;

        private CreateRoleCommand _createRoleCommand = new();
        private List<TreeItemData<PermissionItem>> _permissionItems { get; set; } = [];
        /// <summary>
        /// Duplicates are kept out by comparing Id in UpdateSelectedValue, not by the set's own
        /// equality check.
        /// </summary>
        private HashSet<PermissionItem> _selectedPermissions = new();

        protected override async Task OnInitializedAsync()
        {
            _breadcrumbService.SetBreadcrumbItems(new List<BreadcrumbItem>
            {
                new BreadcrumbItem(_localizer["Home"], "/"),
                new BreadcrumbItem(_localizer["Identity"], "Identity/roles"),
                new BreadcrumbItem(_localizer["Roles"], "Identity/roles"),
                new BreadcrumbItem(_localizer["Add Role"], "#", true)
            });
            await InitializeTree(_loadingOnDemand);
        }

        private async Task InitializeTree(bool loadingOnDemand)
        {
            // The flag is stored before the query is built, so the request and the field hold the
            // same value.
            _loadingOnDemand = loadingOnDemand;
            var response = await _permissionsClient.GetPermissions(new GetPermissionsQuery{ Id = null, LoadingOnDemand = _loadingOnDemand});
            if (response.IsSuccessStatusCode)
            {
                // A successful load replaces the whole tree, so any earlier tree items are
                // dropped.
                _permissionItems = GetTreeItems(response.Payload.Permissions.ToList());
            }
            else
            {
                _editContextApiExceptionFallback!.PopulateFormErrors(response.ApiErrorResponse!);
                _snackbarApiExceptionProvider.ShowErrors(response.ApiErrorResponse!);
            }
        }

        /// <summary>
        /// Recursively mirrors the permission hierarchy. Each item becomes a node, and non-empty
        /// child Permissions become its Children. Leaf nodes never get Children assigned, which is
        /// why UpdateSelectionState guards against null.
        /// </summary>
        private List<TreeItemData<PermissionItem>> GetTreeItems(List<PermissionItem> permissions)
        {
            var treeItems = new List<TreeItemData<PermissionItem>>();

            foreach (var permission in permissions)
            {
                var treeItem = new TreeItemData<PermissionItem>() { Value = permission };
                if (permission.Permissions.Any())
                {
                    var childTreeItems = GetTreeItems(permission.Permissions);
                    treeItem.Children = childTreeItems;
                }

                treeItems.Add(treeItem);
            }

            return treeItems;
        }

        /// <summary>
        /// Only checking cascades. Checking a parent with two leaf children selects three
        /// permissions, but unchecking that parent removes only its own permission and leaves both
        /// children selected.
        /// </summary>
        public void OnCheckboxChanged(bool selected, TreeItemData<PermissionItem> permissionItem)
        {
            permissionItem.Selected = selected;

            // Update state for specified permission item
            UpdateSelectedValue(selected, permissionItem.Value);

            // If item is selected apply the selected state to all children
            if (selected)
            {
                UpdateSelectionState(selected, permissionItem.Children);
            }
        }

        public void UpdateSelectionState(bool selected, List<TreeItemData<PermissionItem>> permissionItems)
        {
            // This stops the recursion at leaf nodes, whose Children may be null or empty.
            if (permissionItems is null || permissionItems.Count == 0)
            {
                return;
            }

            foreach (var permissionItem in permissionItems)
            {
                permissionItem.Selected = selected;
                UpdateSelectedValue(selected, permissionItem.Value);
                UpdateSelectionState(selected, permissionItem.Children);
            }
        }

        /// <summary>
        /// Matching is by Id rather than by reference. A permission that appears under two nodes,
        /// or a separate instance with the same Id, is stored once and removed together.
        /// </summary>
        private void UpdateSelectedValue(bool selected, PermissionItem permission)
        {
            // Check if any permission item with same id are already selected
            var sameInSelected = _selectedPermissions.Any(sp => sp.Id == permission.Id);

            // If selected state is true and item has same already then don't add it to selected items
            if (selected)
            {
                if (!sameInSelected)
                {
                    _selectedPermissions.Add(permission);
                }
            }
            // If selected state is false and item exist in selected permissions then remove it from selected items
            else if (sameInSelected)
            {
                // RemoveWhere drops every entry with this Id, not just the instance passed in.
                _selectedPermissions.RemoveWhere(x => x.Id == permission.Id);
            }
        }

        private async Task SubmitForm()
        {
            // The selection is converted to Ids just before sending, so the command carries the
            // checkbox state at submit time.
            _createRoleCommand.SelectedPermissionIds = _selectedPermissions.Select(p => p.Id).ToList();

            var response = await _rolesClient.CreateRole(_createRoleCommand);

            if (response.IsSuccessStatusCode)
            {
                _snackbar.Add(response.Payload.SuccessMessage, MudBlazor.Severity.Success);
                // Navigation happens only after a successful create. On failure the user stays on
                // the form with their selection intact.
                _navigationManager.NavigateTo("identity/roles");
            }
            else
            {
                _editContextApiExceptionFallback!.PopulateFormErrors(response.ApiErrorResponse!);
                _snackbarApiExceptionProvider.ShowErrors(response.ApiErrorResponse!);
            }
        }
    }
}
