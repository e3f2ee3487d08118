/*
 * Builds the header for a journal's versions view by writing the Blazor render tree by hand. The
 * first row shows a back button, the journal name and its QMCode. The second row shows a localized
 * "Versions" title, an add-version button and a QR-code button. Each piece comes from a small
 * builder method handed to a MudBlazor component as a render fragment. The add button does not
 * create anything itself; it passes the current Journal to the parent through OnAdd.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using MudBlazor;
using Prirovan.DigitalLabJournal.Application.Journals;
using Prirovan.DigitalLabJournal.Client.Components;
using Prirovan.DigitalLabJournal.Client.Contracts.Managers;
using Prirovan.DigitalLabJournal.Client.Contracts.Services;
using Prirovan.DigitalLabJournal.Client.Helpers;
using Prirovan.DigitalLabJournal.Client.Layouts;
using Prirovan.DigitalLabJournal.Client.Services;

namespace Prirovan.DigitalLabJournal.Client.Pages.JournalPages.Versions.Components;

public class VersionsHeader : ComponentBase
{
  /// <summary>
  /// Must be set by the parent before the first render, because Name, QMCode and IsLocked are read
  /// from it with no null check.
  /// </summary>
  [Parameter]
  public JournalResponse Journal { get; set; } = default!;
  /// <summary>
  /// Passed straight to the add button's Disabled parameter.
  /// </summary>
  [Parameter]
  public bool DisableAddVersionButton { get; set; }
  /// <summary>
  /// Chooses the add button label in GetAddVersionButtonText.
  /// </summary>
  [Parameter]
  public bool JournalHasPreviousVersion { get; set; }
  /// <summary>
  /// Invoked with the current Journal when the add button is clicked; an unset callback makes the
  /// click do nothing.
  /// </summary>
  [Parameter]
  public EventCallback<JournalResponse> OnAdd { get; set; }

  /// <summary>
  /// Keys are the English texts themselves; casting the returned LocalizedString to string yields
  /// its Value.
  /// </summary>
  [Inject]
  private IStringLocalizer<VersionsPage> _localizer { get; set; } = default!;
  [Inject]
  private NavigationHistory _navigationHistory { get; set; } = default!;
  [Inject]
  private NavigationManager _navigationManager { get; set; } = default!;
  [Inject]
  private ISnackbar _snackbar { get; set; } = default!;
  [Inject]
  private IDialogService _dialogService { get; set; } = default!;
  [Inject]
  private IBreadcrumbService _breadcrumbService { get; set; } = default!;
  [Inject]
  private ClientNavigationUrls _clientUrls { get; set; } = default!;
  [Inject]
  private IAppStateManager _appStateManager { get; set; } = default!;

  /// <summary>
  /// Sequence numbers are fixed literals per method so that Blazor's diffing can match frames
  /// between renders; keep them constant and unique within each method when editing.
  /// </summary>
  protected override void BuildRenderTree(RenderTreeBuilder builder)
  {
    builder.OpenComponent<MudPaper>(0);
    builder.AddComponentParameter(1, "Class", "pa-2");
    builder.AddComponentParameter(2, "ChildContent", (RenderFragment)BuildPaperContent);
    builder.CloseComponent();
  }

  private void BuildPaperContent(RenderTreeBuilder builder)
  {
    builder.OpenElement(0, "div");
    builder.AddAttribute(1, "class", "d-flex align-center");

    // The fixed 50px slot is rendered even when the user lacks the view policy, so the journal
    // name keeps its horizontal position.
    builder.OpenElement(2, "div");
    builder.AddAttribute(3, "style", "width: 50px;");
    // The back button appears only for users who satisfy the Permissions.Journals.View policy.
    builder.OpenComponent<AuthorizeView>(4);
    builder.AddComponentParameter(5, "Policy", "Permissions.Journals.View");
    // The lambda ignores the authentication state and returns the builder method as the fragment.
    builder.AddComponentParameter(6, "ChildContent", (RenderFragment<AuthenticationState>)(_ => BuildBackButton));
    builder.CloseComponent();
    builder.CloseElement();

    builder.OpenComponent<MudText>(7);
    builder.AddComponentParameter(8, "Typo", Typo.h5);
    builder.AddComponentParameter(9, "ChildContent", (RenderFragment)(b => b.AddContent(0, Journal.Name)));
    builder.CloseComponent();

    // The spacer pushes the QMCode text to the right end of the row.
    builder.OpenComponent<MudSpacer>(10);
    builder.CloseComponent();

    builder.OpenComponent<MudText>(11);
    builder.AddComponentParameter(12, "Class", "mr-3 text-end");
    builder.AddComponentParameter(13, "Typo", Typo.body2);
    builder.AddComponentParameter(14, "ChildContent", (RenderFragment)(b => b.AddContent(0, Journal.QMCode)));
    builder.CloseComponent();

    builder.CloseElement();

    builder.OpenElement(15, "div");
    builder.AddAttribute(16, "class", "d-flex");

    builder.OpenComponent<MudText>(17);
    builder.AddComponentParameter(18, "Typo", Typo.h5);
    // The 49px margin lines the Versions title up under the journal name, past the back-button
    // slot.
    builder.AddComponentParameter(19, "Style", "margin-left:49px;");
    builder.AddComponentParameter(20, "ChildContent", (RenderFragment)BuildVersionsTitle);
    builder.CloseComponent();

    // The add button renders only for users who satisfy Permissions.Versions.Create; otherwise the
    // row holds just the title and the QR button.
    builder.OpenComponent<AuthorizeView>(21);
    builder.AddComponentParameter(22, "Policy", "Permissions.Versions.Create");
    builder.AddComponentParameter(23, "ChildContent", (RenderFragment<AuthenticationState>)(_ => BuildAddVersionButton));
    builder.CloseComponent();

    builder.OpenComponent<MudSpacer>(24);
    builder.CloseComponent();

    builder.OpenComponent<MudButton>(25);
    // The QR button is disabled for a locked journal regardless of the user's permissions.
    builder.AddComponentParameter(26, "Disabled", Journal.IsLocked);
    builder.AddComponentParameter(27, "Size", Size.Small);
    builder.AddComponentParameter(28, "Variant", Variant.Outlined);
    builder.AddComponentParameter(29, "Class", "ml-2");
    builder.AddComponentParameter(30, "Color", Color.Default);
    // Journal is read when the click happens, so the dialog gets the parameter value current at
    // that moment.
    builder.AddComponentParameter(31, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OpenQrCodeDialog(Journal)));
    builder.AddComponentParameter(32, "ChildContent", (RenderFragment)BuildQrCodeButtonContent);
    builder.CloseComponent();

    builder.CloseElement();
  }

  private void BuildBackButton(RenderTreeBuilder builder)
  {
    builder.OpenComponent<MudIconButton>(0);
    builder.AddComponentParameter(1, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => _navigationHistory.GoBack()));
    builder.AddComponentParameter(2, "Size", Size.Medium);
    builder.AddComponentParameter(3, "Variant", Variant.Text);
    builder.AddComponentParameter(4, "Class", "mr-2");
    builder.AddComponentParameter(5, "Icon", DrasalixIcons.Back);
    builder.AddComponentParameter(6, "Color", Color.Primary);
    builder.CloseComponent();
  }

  private void BuildVersionsTitle(RenderTreeBuilder builder)
  {
    builder.OpenElement(0, "small");
    builder.OpenComponent<MudIcon>(1);
    builder.AddComponentParameter(2, "Icon", DrasalixIcons.Versions);
    builder.AddComponentParameter(3, "Class", "mb-n1");
    builder.CloseComponent();
    builder.AddContent(4, (string)_localizer["Versions"]);
    builder.CloseElement();
  }

  private void BuildAddVersionButton(RenderTreeBuilder builder)
  {
    builder.OpenComponent<MudButton>(0);
    // Because the callback is created with this as receiver, the component re-renders after the
    // parent's handler completes.
    builder.AddComponentParameter(1, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnAdd.InvokeAsync(Journal)));
    builder.AddComponentParameter(2, "Size", Size.Small);
    builder.AddComponentParameter(3, "Variant", Variant.Outlined);
    builder.AddComponentParameter(4, "Class", "ml-2");
    builder.AddComponentParameter(5, "Color", Color.Primary);
    // Disabled only hides the click; authorization is already decided by the surrounding
    // AuthorizeView.
    builder.AddComponentParameter(6, "Disabled", DisableAddVersionButton);
    builder.AddComponentParameter(7, "ChildContent", (RenderFragment)(b =>
    {
      b.OpenComponent<MudIcon>(0);
      b.AddComponentParameter(1, "Icon", DrasalixIcons.Add);
      b.CloseComponent();
      b.OpenComponent<MudText>(2);
      // The label is computed at render time, so it follows changes to JournalHasPreviousVersion.
      b.AddComponentParameter(3, "ChildContent", (RenderFragment)(t => t.AddContent(0, GetAddVersionButtonText())));
      b.CloseComponent();
    }));
    builder.CloseComponent();
  }

  private void BuildQrCodeButtonContent(RenderTreeBuilder builder)
  {
    builder.OpenComponent<MudIcon>(0);
    builder.AddComponentParameter(1, "Icon", DrasalixIcons.QRCode);
    builder.CloseComponent();
    builder.OpenComponent<MudText>(2);
    // The same localizer key lookup as the title, falling back to the key text when no translation
    // exists.
    builder.AddComponentParameter(3, "ChildContent", (RenderFragment)(t => t.AddContent(0, (string)_localizer["QR-Code (Add Entries)"])));
    builder.CloseComponent();
  }

  protected override async Task OnInitializedAsync()
  {
    await base.OnInitializedAsync();
  }

  /// <summary>
  /// With JournalHasPreviousVersion true the label is "Version (copy of latest)"; with false it is
  /// "Version", both after localization.
  /// </summary>
  private string GetAddVersionButtonText()
  {
    if (JournalHasPreviousVersion)
      return _localizer["Version (copy of latest)"];

    return _localizer["Version"];
  }

  /// <summary>
  /// Awaiting the helper lets the click's EventCallback wait for dialog creation before triggering
  /// the re-render.
  /// </summary>
  private async Task OpenQrCodeDialog(JournalResponse journal) =>
      await JournalQrCodeDialog.Create(_dialogService, journal);
}
