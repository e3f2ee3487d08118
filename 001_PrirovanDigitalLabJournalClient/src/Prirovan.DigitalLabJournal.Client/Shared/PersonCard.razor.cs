/*
 * Draws a flat, square-cornered MudBlazor card whose header holds an avatar image and, when one is
 * given, a person's name. Class and Style are passed straight through to the card, so the parent
 * controls spacing and layout. The tree is built from nested render fragments. The card's child
 * content holds the header, and the header's avatar and content slots are each filled by their own
 * fragment with fixed sequence numbers.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using MudBlazor;
using Prirovan.DigitalLabJournal.Client.Services;

namespace Prirovan.DigitalLabJournal.Client.Shared
{
    public class PersonCard : ComponentBase
    {
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudCard>(0);
            // Zero elevation removes the shadow, so the card sits flat on its parent.
            builder.AddComponentParameter(1, "Elevation", 0);
            builder.AddComponentParameter(2, "Square", true);
            builder.AddComponentParameter(3, "Class", Class);
            builder.AddComponentParameter(4, "Style", Style);
            builder.AddAttribute(5, "ChildContent", (RenderFragment)(card =>
            {
                card.OpenComponent<MudCardHeader>(6);
                card.AddAttribute(7, "CardHeaderAvatar", (RenderFragment)(avatarSlot =>
                {
                    avatarSlot.OpenComponent<MudAvatar>(8);
                    avatarSlot.AddAttribute(9, "ChildContent", (RenderFragment)(avatar =>
                    {
                        avatar.OpenComponent<MudImage>(10);
                        // A null, empty or whitespace-only AvatarUri falls back to "/user.png".
                        // For example, AvatarUri " " shows /user.png, while any other value is
                        // used unchanged.
                        avatar.AddComponentParameter(11, "Src", string.IsNullOrWhiteSpace(AvatarUri) ? "/user.png" : AvatarUri);
                        avatar.CloseComponent();
                    }));
                    avatarSlot.CloseComponent();
                }));
                card.AddAttribute(12, "CardHeaderContent", (RenderFragment)(header =>
                {
                    // With a blank FullName this fragment emits nothing, so the header shows the
                    // avatar alone. The slot itself is still passed to the header.
                    if (string.IsNullOrWhiteSpace(FullName))
                        return;

                    header.OpenComponent<MudText>(13);
                    header.AddComponentParameter(14, "Typo", Typo.body2);
                    header.AddAttribute(15, "ChildContent", (RenderFragment)(text => text.AddContent(16, FullName)));
                    header.CloseComponent();
                }));
                card.CloseComponent();
            }));
            builder.CloseComponent();
        }

        [Inject]
        private NavigationHistory _navigationHistory { get; set; }

        [Inject]
        private NavigationManager _navigationManager { get; set; }

        [Inject]
        private ISnackbar _snackbar { get; set; }

        [Inject]
        private IDialogService _dialogService { get; set; }

        [Inject]
        private Prirovan.DigitalLabJournal.Client.Contracts.Services.IBreadcrumbService _breadcrumbService { get; set; }

        [Inject]
        private Prirovan.DigitalLabJournal.Client.Helpers.ClientNavigationUrls _clientUrls { get; set; }

        [Inject]
        private Prirovan.DigitalLabJournal.Client.Contracts.Managers.IAppStateManager _appStateManager { get; set; }

        [Parameter]
        public string AvatarUri { get; set; }

        [Parameter]
        public string FullName { get; set; }

        [Parameter]
        public string Class { get; set; }

        [Parameter]
        public string Style { get; set; }
    }
}
