/*
 * Blazor page at the logout route that shows a waiting message and skeleton placeholders while it
 * signs the user out. On initialization it turns on the app-wide overlay, awaits the
 * authentication service's logout and then navigates to the login page. A finally block clears the
 * overlay flag whether logout succeeds or throws.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Localization;
using MudBlazor;
using Prirovan.DigitalLabJournal.Client.Contracts.Consumers;
using Prirovan.DigitalLabJournal.Client.Contracts.Managers;
using Prirovan.DigitalLabJournal.Client.Contracts.Services;
using Prirovan.DigitalLabJournal.Client.Helpers;
using Prirovan.DigitalLabJournal.Client.Services;

namespace Prirovan.DigitalLabJournal.Client.Pages.Account;

[Route("/account/logout")]
public class Logout : ComponentBase
{
    [Inject] private IAccountsClient _accountsClient { get; set; } = null!;
    [Inject] private IAuthenticationService _authenticationService { get; set; } = null!;
    [Inject] private IStringLocalizer<Logout> _localizer { get; set; } = null!;
    [Inject] private NavigationHistory _navigationHistory { get; set; } = null!;
    [Inject] private NavigationManager _navigationManager { get; set; } = null!;
    [Inject] private ISnackbar _snackbar { get; set; } = null!;
    [Inject] private IDialogService _dialogService { get; set; } = null!;
    [Inject] private IBreadcrumbService _breadcrumbService { get; set; } = null!;
    [Inject] private ClientNavigationUrls _clientUrls { get; set; } = null!;
    [Inject] private IAppStateManager _appStateManager { get; set; } = null!;

    /// <summary>
    /// The render tree is built by hand, so each sequence number must stay fixed for its source
    /// position; Blazor's diffing matches frames across renders by these numbers.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudChip<string>>(0);
        // ChildContent is passed as a RenderFragment lambda, so the chip renders its text through
        // its own builder. Sequence numbers keep counting upward inside the lambda.
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(chip =>
        {
            // Casting the LocalizedString yields the translated text, or the key itself when no
            // translation exists.
            chip.AddContent(2, (string)_localizer["Please wait while we securely deauthenticate your session and sign you out from our app."]);
        }));
        builder.CloseComponent();
        // The markup line breaks only reproduce the whitespace between sibling components.
        builder.AddMarkupContent(3, "\r\n");

        builder.OpenComponent<MudSkeleton>(4);
        builder.AddComponentParameter(5, "SkeletonType", SkeletonType.Rectangle);
        builder.AddComponentParameter(6, "Height", "200px");
        builder.CloseComponent();
        builder.AddMarkupContent(7, "\r\n");

        // The three skeleton bars inside the card content run at 30%, 80% and 100% width to
        // imitate a heading and two lines of text.
        builder.OpenComponent<MudCardContent>(8);
        builder.AddAttribute(9, "ChildContent", (RenderFragment)(content =>
        {
            content.OpenComponent<MudSkeleton>(10);
            content.AddComponentParameter(11, "Width", "30%");
            content.AddComponentParameter(12, "Height", "42px;");
            content.CloseComponent();
            content.AddMarkupContent(13, "\r\n    ");
            content.OpenComponent<MudSkeleton>(14);
            content.AddComponentParameter(15, "Width", "80%");
            content.CloseComponent();
            content.AddMarkupContent(16, "\r\n    ");
            content.OpenComponent<MudSkeleton>(17);
            content.AddComponentParameter(18, "Width", "100%");
            content.CloseComponent();
        }));
        builder.CloseComponent();
        builder.AddMarkupContent(19, "\r\n");

        builder.OpenComponent<MudCardActions>(20);
        builder.AddAttribute(21, "ChildContent", (RenderFragment)(actions =>
        {
            actions.OpenComponent<MudSkeleton>(22);
            actions.AddComponentParameter(23, "Width", "64px");
            actions.AddComponentParameter(24, "Height", "40px");
            actions.AddComponentParameter(25, "Class", "ml-2");
            actions.CloseComponent();
            actions.AddMarkupContent(26, "\r\n    ");
            actions.OpenComponent<MudSkeleton>(27);
            actions.AddComponentParameter(28, "Width", "105px");
            actions.AddComponentParameter(29, "Height", "40px");
            actions.AddComponentParameter(30, "Class", "ml-3");
            actions.CloseComponent();
        }));
        builder.CloseComponent();
    }

    protected override async Task OnInitializedAsync()
    {
        // The overlay is raised before the await, so it covers the page for the whole time the
        // logout call is running.
        _appStateManager.OverlayVisible = true;
        try
        {
            await _authenticationService.Logout();
            // The arguments are forceLoad false and replace false, so the router moves to the
            // login page without a full reload and adds a history entry.
            _navigationManager.NavigateTo("/account/login", false, false);
        }
        finally
        {
            // If Logout throws, the navigation is skipped and the exception leaves
            // OnInitializedAsync, but the overlay is still cleared here.
            _appStateManager.OverlayVisible = false;
        }
    }
}
