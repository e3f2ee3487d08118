/*
 * Shows a MudBlazor table of roles kept in a local list, with the whole UI built in code instead
 * of markup. The toolbar's search field writes into _searchText, and FilterRoles reads that value
 * for each row. The add button opens a roles lookup dialog with a copy of the current list and,
 * when the dialog returns a list, uses it in place of the current one. Each row's remove button
 * asks for confirmation before dropping that role. After either change the full current list, not
 * just the change, is sent to the parent through OnAssignedRolesChanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using MudBlazor;
using Prirovan.DigitalLabJournal.Client.Components;
using Prirovan.DigitalLabJournal.Client.Contracts.Managers;
using Prirovan.DigitalLabJournal.Client.Contracts.Services;
using Prirovan.DigitalLabJournal.Client.Features.Identity.Roles.Queries.GetRoles;
using Prirovan.DigitalLabJournal.Client.Helpers;
using Prirovan.DigitalLabJournal.Client.Pages.Identity.Roles;
using Prirovan.DigitalLabJournal.Client.Services;

namespace Prirovan.DigitalLabJournal.Client.Pages.Identity.Users;
public class UserRolesForAdd : ComponentBase
{
   [Inject] private IStringLocalizer<UserRolesForAdd> _localizer { get; set; }
   [Inject] private NavigationHistory _navigationHistory { get; set; }
   [Inject] private NavigationManager _navigationManager { get; set; }
   [Inject] private ISnackbar _snackbar { get; set; }
   [Inject] private IDialogService _dialogService { get; set; }
   [Inject] private IBreadcrumbService _breadcrumbService { get; set; }
   [Inject] private ClientNavigationUrls _clientUrls { get; set; }
   [Inject] private IAppStateManager _appStateManager { get; set; }

   /// <summary>
   /// Starts empty and no parameter fills it, so only the lookup dialog and removals change it.
   /// Removals edit this instance in place, so a list the parent got earlier by reference changes
   /// too; the dialog path puts in a new instance.
   /// </summary>
   private List<RoleItem> _roleItems = [];
   /// <summary>
   /// Null or whitespace means no filtering, so every row shows.
   /// </summary>
   private string _searchText;

   [Parameter] public EventCallback<List<RoleItem>> OnAssignedRolesChanged { get; set; }

   /// <summary>
   /// Sequence numbers restart at 0 inside each nested RenderFragment because each fragment has its
   /// own builder frame.
   /// </summary>
   protected override void BuildRenderTree(RenderTreeBuilder builder)
   {
      builder.OpenComponent<MudTable<RoleItem>>(0);
      builder.AddComponentParameter(1, "Items", _roleItems);
      // MudTable calls this predicate per item on each render, so a new _searchText takes effect
      // on the next render.
      builder.AddComponentParameter(2, "Filter", new Func<RoleItem, bool>(FilterRoles));
      builder.AddComponentParameter(3, "ToolBarContent", (RenderFragment)RenderToolBar);
      builder.AddComponentParameter(4, "HeaderContent", (RenderFragment)RenderHeader);
      // Each row's fragment captures its own RoleItem, so that row's remove button acts on that
      // exact item.
      builder.AddComponentParameter(5, "RowTemplate", (RenderFragment<RoleItem>)(context => rowBuilder => RenderRow(rowBuilder, context)));
      builder.AddComponentParameter(6, "PagerContent", (RenderFragment)RenderPager);
      builder.CloseComponent();
   }

   private void RenderToolBar(RenderTreeBuilder builder)
   {
      builder.OpenComponent<MudText>(0);
      builder.AddComponentParameter(1, "Typo", Typo.h6);
      builder.AddAttribute(2, "ChildContent", (RenderFragment)(textBuilder => textBuilder.AddContent(0, _localizer["Roles"].Value)));
      builder.CloseComponent();

      builder.OpenComponent<MudSpacer>(3);
      builder.CloseComponent();

      builder.OpenComponent<MudTextField<string>>(4);
      // Immediate sends ValueChanged on each keystroke, so the table filters while the user types.
      builder.AddComponentParameter(5, "Immediate", true);
      builder.AddComponentParameter(6, "Placeholder", _localizer["Search"].Value);
      builder.AddComponentParameter(7, "Adornment", Adornment.Start);
      builder.AddComponentParameter(8, "AdornmentIcon", Icons.Material.Filled.Search);
      builder.AddComponentParameter(9, "IconSize", Size.Medium);
      builder.AddComponentParameter(10, "Class", "mt-0");
      builder.AddComponentParameter(11, "Value", _searchText);
      // The callback is created with this as receiver, so after _searchText is set this component
      // re-renders and the table filters again.
      builder.AddComponentParameter(12, "ValueChanged", EventCallback.Factory.Create<string>(this, (string value) => { _searchText = value; }));
      builder.CloseComponent();

      builder.OpenComponent<MudFab>(13);
      builder.AddComponentParameter(14, "Style", "margin-left:20px;margin-top:10px");
      builder.AddComponentParameter(15, "Color", Color.Primary);
      builder.AddComponentParameter(16, "Size", Size.Small);
      builder.AddComponentParameter(17, "StartIcon", Icons.Material.Filled.Add);
      builder.AddComponentParameter(18, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, ShowRolesLookupDialog));
      builder.CloseComponent();
   }

   private void RenderHeader(RenderTreeBuilder builder)
   {
      RenderHeaderCell(builder, 0, _localizer["Name"].Value);
      // Sequences step by 10 because RenderHeaderCell uses both sequence and sequence + 1, and the
      // gap keeps each call's numbers distinct.
      RenderHeaderCell(builder, 10, _localizer["Is Static"].Value);
      RenderHeaderCell(builder, 20, _localizer["Is Default"].Value);
      RenderHeaderCell(builder, 30, _localizer["Options"].Value);
   }

   private static void RenderHeaderCell(RenderTreeBuilder builder, int sequence, string title)
   {
      builder.OpenComponent<MudTh>(sequence);
      builder.AddAttribute(sequence + 1, "ChildContent", (RenderFragment)(cellBuilder => cellBuilder.AddContent(0, title)));
      builder.CloseComponent();
   }

   private void RenderRow(RenderTreeBuilder builder, RoleItem context)
   {
      builder.OpenComponent<MudTd>(0);
      builder.AddComponentParameter(1, "DataLabel", "Name");
      builder.AddAttribute(2, "ChildContent", (RenderFragment)(cellBuilder => cellBuilder.AddContent(0, context.Name)));
      builder.CloseComponent();

      builder.OpenComponent<MudTd>(3);
      builder.AddComponentParameter(4, "DataLabel", "IsStatic");
      // The bool is cast to object so the object overload of AddContent renders it as text, such
      // as "True" or "False".
      builder.AddAttribute(5, "ChildContent", (RenderFragment)(cellBuilder => cellBuilder.AddContent(0, (object)context.IsStatic)));
      builder.CloseComponent();

      builder.OpenComponent<MudTd>(6);
      builder.AddComponentParameter(7, "DataLabel", "IsDefault");
      builder.AddAttribute(8, "ChildContent", (RenderFragment)(cellBuilder => cellBuilder.AddContent(0, (object)context.IsDefault)));
      builder.CloseComponent();

      builder.OpenComponent<MudTd>(9);
      builder.AddAttribute(10, "ChildContent", (RenderFragment)(cellBuilder =>
      {
         cellBuilder.OpenComponent<MudButton>(0);
         cellBuilder.AddComponentParameter(1, "Variant", Variant.Filled);
         cellBuilder.AddComponentParameter(2, "StartIcon", Icons.Material.Filled.Delete);
         cellBuilder.AddComponentParameter(3, "Size", Size.Small);
         cellBuilder.AddComponentParameter(4, "Color", Color.Error);
         cellBuilder.AddComponentParameter(5, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => RemoveRole(context)));
         cellBuilder.AddAttribute(6, "ChildContent", (RenderFragment)(buttonBuilder =>
         {
            buttonBuilder.OpenComponent<MudText>(0);
            buttonBuilder.AddAttribute(1, "ChildContent", (RenderFragment)(textBuilder => textBuilder.AddContent(0, _localizer["Remove"].Value)));
            buttonBuilder.CloseComponent();
         }));
         cellBuilder.CloseComponent();
      }));
      builder.CloseComponent();
   }

   private void RenderPager(RenderTreeBuilder builder)
   {
      builder.OpenComponent<MudTablePager>(0);
      builder.AddComponentParameter(1, "RowsPerPageString", _localizer["Rows per page:"].Value);
      builder.CloseComponent();
   }

   private bool FilterRoles(RoleItem roleItem)
   {
      // Matching is a case-insensitive substring test; for example "adm" keeps a role named
      // "Admin", while an empty or blank search keeps every role.
      return string.IsNullOrWhiteSpace(_searchText) || roleItem.Name.Contains(_searchText, System.StringComparison.OrdinalIgnoreCase);
   }

   private async Task RemoveRole(RoleItem item)
   {
      var response = _localizer["Do you want to remove this record?"];

      // The role is removed only when the confirm dialog returns true; a false result leaves the
      // list unchanged.
      bool result = await ConfirmDialog.Create(_dialogService, _localizer["Remove"], response, Color.Warning, _localizer["Delete"]);

      if (result)
      {
         // List.Remove drops only the first element equal to item, and the same list instance is
         // then handed to the parent.
         _roleItems.Remove(item);
         await OnAssignedRolesChanged.InvokeAsync(_roleItems);
      }
   }

   private async Task ShowRolesLookupDialog()
   {
      DialogOptions options = new()
      {
         CloseButton = true,
         MaxWidth = MaxWidth.Large,
         FullWidth = true
      };

      // ToList passes a copy, so nothing done inside the dialog changes the table unless a result
      // comes back and is used.
      List<RoleItem> dialogResult = await RolesLookupDialog.Create(_dialogService, _localizer["Assign Roles"], _roleItems.ToList(), options);

      // A null result leaves the list, the search text and the parent untouched.
      if (dialogResult != null)
      {
         // The search is cleared so an old filter does not hide roles that were just assigned.
         _searchText = null;
         _roleItems = dialogResult;
         // The parent gets the new list instance, which this component also keeps and shows from
         // now on.
         await OnAssignedRolesChanged.InvokeAsync(_roleItems);
      }
   }
}
