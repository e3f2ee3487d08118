/*
 * Draws the page header for adding a journal: a paper strip with a back button and a heading that
 * carries an add icon. The back button appears only for users who meet the journal view policy.
 * The heading text comes from the localizer, and the journal name is quoted into its placeholder
 * when one is given.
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

namespace Prirovan.DigitalLabJournal.Client.Pages.JournalPages.Journals.Components;

public class AddJournalHeader : ComponentBase
{
        [Parameter]
    public string? JournalName { get; set; }

    [Inject]
    private IStringLocalizer<AddJournalPage> _localizer { get; set; } = null!;

    [Inject]
    private NavigationHistory _navigationHistory { get; set; } = null!;

    [Inject]
    private NavigationManager _navigationManager { get; set; } = null!;

    [Inject]
    private ISnackbar _snackbar { get; set; } = null!;

    [Inject]
    private IDialogService _dialogService { get; set; } = null!;

    [Inject]
    private IBreadcrumbService _breadcrumbService { get; set; } = null!;

    [Inject]
    private ClientNavigationUrls _clientUrls { get; set; } = null!;

    [Inject]
    private IAppStateManager _appStateManager { get; set; } = null!;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudPaper>(0);
        builder.AddComponentParameter(1, "Class", "d-flex flex-grow-1 align-center gap-4 pa-4 mb-4");
        builder.AddAttribute(2, "ChildContent", (RenderFragment)(paperBuilder =>
        {
            // No NotAuthorized content is supplied, so users failing Permissions.Journals.View see
            // the heading without any back button.
            paperBuilder.OpenComponent<AuthorizeView>(3);
            paperBuilder.AddComponentParameter(4, "Policy", "Permissions.Journals.View");
            paperBuilder.AddAttribute(5, "ChildContent", (RenderFragment<AuthenticationState>)(context => RenderBackButton));
            paperBuilder.CloseComponent();

            paperBuilder.OpenComponent<MudText>(14);
            paperBuilder.AddComponentParameter(15, "Typo", Typo.h5);
            paperBuilder.AddComponentParameter(16, "Class", "d-flex align-center");
            paperBuilder.AddAttribute(17, "ChildContent", (RenderFragment)(textBuilder =>
            {
                textBuilder.OpenComponent<MudIcon>(18);
                textBuilder.AddComponentParameter(19, "Icon", DrasalixIcons.Add);
                textBuilder.AddComponentParameter(20, "Class", "mr-1");
                textBuilder.CloseComponent();
                // The localizer formats the template with GetJournalName. With the default
                // template, a JournalName of Buffer A gives Add Journal 'Buffer A', while a null
                // or empty name leaves the slot blank.
                textBuilder.AddContent(22, _localizer["Add Journal {0}", GetJournalName()].Value);
            }));
            paperBuilder.CloseComponent();
        }));
        builder.CloseComponent();
    }

    private void RenderBackButton(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudIconButton>(0);
        builder.AddComponentParameter(1, "Class", "my-n4");
        // The mouse arguments are ignored, and the click asks the navigation history to go back
        // instead of navigating to a fixed address.
        builder.AddComponentParameter(2, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => _navigationHistory.GoBack()));
        builder.AddComponentParameter(3, "Size", Size.Medium);
        builder.AddComponentParameter(4, "Variant", Variant.Text);
        builder.AddComponentParameter(5, "Icon", DrasalixIcons.Back);
        builder.AddComponentParameter(6, "Color", Color.Primary);
        builder.CloseComponent();
    }

    /// <summary>
    /// Wraps a non-empty name in single quotes for the heading; null and empty both yield an empty
    /// string.
    /// </summary>
    private string GetJournalName()
    {
        if (string.IsNullOrEmpty(JournalName))
        {
            return string.Empty;
        }
        else
        {
            return $"'{JournalName}'";
        }
    }
}
