/*
 * Renders the header bar of the groups page: a paper panel holding a localized "Groups" title with
 * an icon and, for permitted users only, an outlined add button. The component performs no
 * creation itself; a click is forwarded to the parent through OnAdd, so the parent decides what
 * "add" means (dialog, navigation, and so on).
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using MudBlazor;
using Prirovan.DigitalLabJournal.Client.Components;
using Prirovan.DigitalLabJournal.Client.Contracts.Managers;
using Prirovan.DigitalLabJournal.Client.Contracts.Services;
using Prirovan.DigitalLabJournal.Client.Helpers;
using Prirovan.DigitalLabJournal.Client.Layouts;
using Prirovan.DigitalLabJournal.Client.Services;

namespace Prirovan.DigitalLabJournal.Client.Pages.JournalPages.Groups.Components;

/// <summary>
/// Built by hand through BuildRenderTree instead of Razor markup, so the element structure and
/// sequence numbers below are the whole layout.
/// </summary>
public class GroupsHeader : ComponentBase
{
    /// <summary>
    /// Raised with no arguments when the add button is clicked; if the parent leaves it unset, the
    /// click does nothing.
    /// </summary>
    [Parameter]
    public EventCallback OnAdd { get; set; }

    [Inject] private IStringLocalizer<GroupsPage> _localizer { get; set; } = null!;

    [Inject] private NavigationHistory _navigationHistory { get; set; } = null!;

    [Inject] private NavigationManager _navigationManager { get; set; } = null!;

    [Inject] private ISnackbar _snackbar { get; set; } = null!;

    [Inject] private IDialogService _dialogService { get; set; } = null!;

    [Inject] private IBreadcrumbService _breadcrumbService { get; set; } = null!;

    [Inject] private ClientNavigationUrls _clientUrls { get; set; } = null!;

    [Inject] private IAppStateManager _appStateManager { get; set; } = null!;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Blazor's diffing matches rerenders by these sequence numbers, so each one must stay
        // fixed to its position in code; inserting elements means adding new unique numbers, not
        // renumbering by runtime values.
        builder.OpenComponent<MudPaper>(0);
        // The flex classes stack the title and button vertically on small screens and switch to a
        // row from the md breakpoint up.
        builder.AddComponentParameter(1, "Class", "d-flex flex-grow-1 flex-md-row flex-column align-center gap-4 pa-4 mb-4");
        builder.AddAttribute(2, "ChildContent", (RenderFragment)(paper =>
        {
            paper.OpenComponent<MudText>(3);
            paper.AddComponentParameter(4, "Typo", Typo.h5);
            paper.AddComponentParameter(5, "Class", "d-flex align-center");
            paper.AddAttribute(6, "ChildContent", (RenderFragment)(title =>
            {
                title.OpenComponent<MudIcon>(7);
                title.AddComponentParameter(8, "Icon", DrasalixIcons.Group);
                title.AddComponentParameter(9, "Class", "mr-1");
                title.CloseComponent();
                // Whitespace markup between the icon and the text keeps the same spacing the Razor
                // source would have produced.
                title.AddMarkupContent(10, "\r\n        ");
                title.AddContent(11, _localizer["Groups"].Value);
            }));
            paper.CloseComponent();
            paper.AddMarkupContent(12, "\r\n    ");

            // Children render only when the current user satisfies the "Permissions.Groups.Create"
            // policy; no not-authorized content is supplied, so unauthorized users see just the
            // title.
            paper.OpenComponent<AuthorizeView>(13);
            paper.AddComponentParameter(14, "Policy", "Permissions.Groups.Create");
            paper.AddAttribute(15, "ChildContent", (RenderFragment<AuthenticationState>)(context => authorized =>
            {
                authorized.OpenComponent<MudButton>(16);
                // Wrapping OnAdd with this component as receiver discards the MouseEventArgs and
                // invokes the parent callback argument-free.
                authorized.AddComponentParameter(17, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, OnAdd));
                authorized.AddComponentParameter(18, "Size", Size.Large);
                authorized.AddComponentParameter(19, "Variant", Variant.Outlined);
                authorized.AddComponentParameter(20, "Color", Color.Primary);
                authorized.AddAttribute(21, "ChildContent", (RenderFragment)(button =>
                {
                    button.OpenComponent<MudIcon>(22);
                    button.AddComponentParameter(23, "Icon", DrasalixIcons.Add);
                    button.CloseComponent();
                    button.AddMarkupContent(24, "\r\n            ");
                    button.OpenComponent<MudText>(25);
                    button.AddAttribute(26, "ChildContent", (RenderFragment)(text =>
                    {
                        text.AddContent(27, _localizer["Group"].Value);
                    }));
                    button.CloseComponent();
                }));
                authorized.CloseComponent();
            }));
            paper.CloseComponent();
        }));
        builder.CloseComponent();
    }
}
