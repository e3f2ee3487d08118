/*
 * Edits the roles assigned to a user: a search box filters the bound list, a lookup dialog
 * replaces the whole list and the new list goes to the parent, and single roles are removed after
 * a confirmation.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Localization;
using MudBlazor;
using Prirovan.DigitalLabJournal.Client.Components;
using Prirovan.DigitalLabJournal.Client.Features.Identity.Roles.Queries.GetRoles;
using Prirovan.DigitalLabJournal.Client.Pages.Identity.Roles;

namespace Prirovan.DigitalLabJournal.Client.Pages.Identity.Users;
public partial class UserRolesForEdit
{
   private string? _searchText;

   [Parameter]
   public List<RoleItem> RoleItems { get; set; } = new();

   [Parameter]
   public EventCallback<List<RoleItem>> OnAssignedRolesChanged { get; set; }

   private bool FilterRoles(RoleItem roleItem)
   {
      // Empty or whitespace search text keeps every role; otherwise the match is a
      // case-insensitive substring, so "adm" keeps "Admin".
      return string.IsNullOrWhiteSpace(_searchText) || roleItem.Name.Contains(_searchText, StringComparison.OrdinalIgnoreCase);
   }

   private async Task ShowRolesLookupDialog()
   {
      DialogOptions options = new()
      {
         CloseButton = true,
         MaxWidth = MaxWidth.Large,
         FullWidth = true
      };

      // The dialog gets a copy, and a null result leaves RoleItems unchanged.
      List<RoleItem>? result = await RolesLookupDialog.Create(_dialogService, _localizer["Assign Roles"], RoleItems.ToList(), options);

      if (result != null)
      {
         // Clearing the search stops the filter from hiding newly assigned roles.
         _searchText = null;
         RoleItems = result;
         await OnAssignedRolesChanged.InvokeAsync(RoleItems);
      }
   }

   private async Task RemoveRole(RoleItem item)
   {
      LocalizedString message = _localizer["Do you want to remove this record?"];

      bool parameters = await ConfirmDialog.Create(_dialogService, _localizer["Remove"], message, Color.Warning, _localizer["Delete"]);

      if (parameters)
      {
         // Removes the role from the bound list in place.
         RoleItems.Remove(item);
      }
   }
}
