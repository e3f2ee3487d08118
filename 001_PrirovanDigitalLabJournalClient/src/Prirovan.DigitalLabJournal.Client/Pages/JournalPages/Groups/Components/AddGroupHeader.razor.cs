/*
 * Draws the header bar of the add-group page. The bar holds a back button that steps back through
 * NavigationHistory and a localized "Add Group {0}" title. The back button is wrapped in an
 * AuthorizeView using the "Permissions.Journals.View" policy, so it appears only for users who
 * meet that policy, while the title is always shown. The title's placeholder is filled by
 * GetGroupName. Because of this, the heading tracks the GroupName parameter each time the parent
 * renders the header.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using MudBlazor;
using Prirovan.DigitalLabJournal.Client.Contracts.Managers;
using Prirovan.DigitalLabJournal.Client.Contracts.Services;
using Prirovan.DigitalLabJournal.Client.Helpers;
using Prirovan.DigitalLabJournal.Client.Layouts;
using Prirovan.DigitalLabJournal.Client.Services;

namespace Prirovan.DigitalLabJournal.Client.Pages.JournalPages.Groups.Components;
public class AddGroupHeader : ComponentBase
{
    [Inject] private IStringLocalizer<AddGroupPage> _localizer { get; set; }
    [Inject] private NavigationHistory _navigationHistory { get; set; }
    [Inject] private NavigationManager _navigationManager { get; set; }
    [Inject] private ISnackbar _snackbar { get; set; }
    [Inject] private IDialogService _dialogService { get; set; }
    [Inject] private IBreadcrumbService _breadcrumbService { get; set; }
    [Inject] private ClientNavigationUrls _clientUrls { get; set; }
    [Inject] private IAppStateManager _appStateManager { get; set; }

    /// <summary>
    /// May be null or empty; in that case the title shows no name at all.
    /// </summary>
    [Parameter]
    public string GroupName { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudPaper>(0);
        builder.AddComponentParameter(1, "Class", "d-flex flex-grow-1 align-center gap-4 pa-4 mb-4");
        builder.AddAttribute(2, "ChildContent", (RenderFragment)(paperBuilder =>
        {
            // Only the back button sits inside this authorization check; the title below is
            // rendered for every user.
            paperBuilder.OpenComponent<AuthorizeView>(3);
            paperBuilder.AddComponentParameter(4, "Policy", "Permissions.Journals.View");
            paperBuilder.AddAttribute(5, "ChildContent", (RenderFragment<AuthenticationState>)(context => authorizedBuilder =>
            {
                authorizedBuilder.OpenComponent<MudIconButton>(6);
                authorizedBuilder.AddComponentParameter(7, "Class", "my-n4");
                // Navigates back through NavigationHistory rather than to a fixed URL, so the
                // button returns to whichever page led here.
                authorizedBuilder.AddComponentParameter(8, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => _navigationHistory.GoBack()));
                authorizedBuilder.AddComponentParameter(9, "Size", Size.Medium);
                authorizedBuilder.AddComponentParameter(10, "Variant", Variant.Text);
                authorizedBuilder.AddComponentParameter(11, "Icon", DrasalixIcons.Back);
                authorizedBuilder.AddComponentParameter(12, "Color", Color.Primary);
                authorizedBuilder.CloseComponent();
            }));
            paperBuilder.CloseComponent();
            paperBuilder.AddMarkupContent(13, "\r\n    ");

            paperBuilder.OpenComponent<MudText>(14);
            paperBuilder.AddComponentParameter(15, "Typo", Typo.h5);
            paperBuilder.AddComponentParameter(16, "Class", "d-flex align-center");
            paperBuilder.AddAttribute(17, "ChildContent", (RenderFragment)(textBuilder =>
            {
                textBuilder.OpenComponent<MudIcon>(18);
                textBuilder.AddComponentParameter(19, "Icon", DrasalixIcons.Add);
                textBuilder.AddComponentParameter(20, "Class", "mr-1");
                textBuilder.CloseComponent();
                textBuilder.AddMarkupContent(21, "\r\n        ");
                // The formatted name becomes the {0} argument. For example, GroupName "Lab A"
                // yields the argument "'Lab A'" in the localized title.
                textBuilder.AddContent(22, (string)_localizer["Add Group {0}", GetGroupName()]);
            }));
            paperBuilder.CloseComponent();
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// Wraps a non-empty name in single quotes, so "Chem 1" becomes "'Chem 1'". A null or empty
    /// name returns an empty string, which keeps a pair of empty quotes out of the title.
    /// </summary>
    private string GetGroupName()
    {
        if (string.IsNullOrEmpty(GroupName))
        {
            return string.Empty;
        }
        return $"'{GroupName}'";
    }
}
