/*
 * Renders a header row for journal pages: a MudPaper flex row with a back button followed by the
 * Title in h5 text. The button sits inside an AuthorizeView, so it appears only for users who
 * satisfy the "Permissions.Journals.View" policy. The title is outside that view and shows
 * regardless of authorization. Clicking the button calls NavigationHistory.GoBack.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using Prirovan.DigitalLabJournal.Client.Contracts.Managers;
using Prirovan.DigitalLabJournal.Client.Contracts.Services;
using Prirovan.DigitalLabJournal.Client.Helpers;
using Prirovan.DigitalLabJournal.Client.Layouts;
using Prirovan.DigitalLabJournal.Client.Services;

namespace Prirovan.DigitalLabJournal.Client.Pages.JournalPages.Journals.Components;

public class JournalOperationHeader : ComponentBase
{
    [Inject]
    private NavigationHistory _navigationHistory { get; set; } = default!;

    [Inject]
    private NavigationManager _navigationManager { get; set; } = default!;
    [Inject]
    private ISnackbar _snackbar { get; set; } = default!;
    [Inject]
    private IDialogService _dialogService { get; set; } = default!;
    [Inject]
    private IBreadcrumbService _breadcrumbService { get; set; }
    [Inject]
    private ClientNavigationUrls _clientUrls { get; set; }
    [Inject]
    private IAppStateManager _appStateManager { get; set; }

    [Parameter]
    public string Title { get; set; } = default!;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudPaper>(0);
        builder.AddComponentParameter(1, nameof(MudPaper.Class), "d-flex mb-4");
        builder.AddAttribute(2, nameof(MudPaper.ChildContent), (RenderFragment)(paper =>
        {
            paper.OpenComponent<AuthorizeView>(3);
            paper.AddComponentParameter(4, nameof(AuthorizeView.Policy), "Permissions.Journals.View");
            // ChildContent is the authorized branch only. Users who fail the policy get nothing in
            // its place, because no NotAuthorized content is supplied.
            paper.AddAttribute(5, nameof(AuthorizeView.ChildContent), (RenderFragment<AuthenticationState>)(context => authorized =>
            {
                authorized.OpenComponent<MudIconButton>(6);
                // Creating the callback with this as the receiver makes this component re-render
                // after the click.
                authorized.AddComponentParameter(7, nameof(MudIconButton.OnClick), EventCallback.Factory.Create<MouseEventArgs>(this, () => _navigationHistory.GoBack()));
                authorized.AddComponentParameter(8, nameof(MudIconButton.Size), Size.Medium);
                authorized.AddComponentParameter(9, nameof(MudIconButton.Variant), Variant.Text);
                authorized.AddComponentParameter(10, nameof(MudIconButton.Class), "mr-2");
                authorized.AddComponentParameter(11, nameof(MudIconButton.Icon), DrasalixIcons.Back);
                authorized.AddComponentParameter(12, nameof(MudIconButton.Color), Color.Primary);
                authorized.CloseComponent();
            }));
            paper.CloseComponent();

            // The sequence numbers jump from 12 to 14 here. They only need to be stable and
            // increasing within each builder, not contiguous.
            paper.OpenComponent<MudText>(14);
            paper.AddComponentParameter(15, nameof(MudText.Typo), Typo.h5);
            // The align-self-center class centers the title vertically against the button in the
            // d-flex row.
            paper.AddComponentParameter(16, nameof(MudText.Class), "align-self-center");
            paper.AddAttribute(17, nameof(MudText.ChildContent), (RenderFragment)(title => title.AddContent(18, Title)));
            paper.CloseComponent();
        }));
        builder.CloseComponent();
    }
}
