/*
 * Renders a placeholder card from MudBlazor skeletons: a 200px rectangle, a card-content block of
 * three bars at growing widths, and a card-actions row of two button-sized skeletons. The render
 * tree is built by hand in BuildRenderTree with fixed sequence numbers, and nested child content
 * is passed as RenderFragment delegates that continue the same numbering. It has no parameters or
 * state of its own, so each render produces the same tree.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using MudBlazor;
using Prirovan.DigitalLabJournal.Client.Services;

namespace Prirovan.DigitalLabJournal.Client.Shared
{
    public class PageLoader : ComponentBase
    {
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Sequence numbers are literal constants rather than counters, so the diff can pair
            // each frame with the same frame on the next render. They must stay unique and
            // ascending in source order. Computing or reordering them would make updates rebuild
            // frames instead of patching them.
            builder.OpenComponent<MudSkeleton>(0);
            builder.AddComponentParameter(1, "SkeletonType", SkeletonType.Rectangle);
            builder.AddComponentParameter(2, "Height", "200px");
            builder.CloseComponent();
            builder.AddMarkupContent(3, "\r\n");

            builder.OpenComponent<MudCardContent>(4);
            // ChildContent is handed to MudCardContent as a delegate, so these skeletons are
            // written into the card content's own builder when that component renders, not into
            // this one.
            builder.AddAttribute(5, "ChildContent", (RenderFragment)(content =>
            {
                content.OpenComponent<MudSkeleton>(6);
                content.AddComponentParameter(7, "Width", "30%");
                content.AddComponentParameter(8, "Height", "42px;");
                content.CloseComponent();
                content.AddMarkupContent(9, "\r\n    ");
                content.OpenComponent<MudSkeleton>(10);
                content.AddComponentParameter(11, "Width", "80%");
                content.CloseComponent();
                content.AddMarkupContent(12, "\r\n    ");
                content.OpenComponent<MudSkeleton>(13);
                content.AddComponentParameter(14, "Width", "100%");
                content.CloseComponent();
            }));
            builder.CloseComponent();
            builder.AddMarkupContent(15, "\r\n");

            // This row of button-sized skeletons sits in the card's action area.
            builder.OpenComponent<MudCardActions>(16);
            builder.AddAttribute(17, "ChildContent", (RenderFragment)(actions =>
            {
                actions.OpenComponent<MudSkeleton>(18);
                actions.AddComponentParameter(19, "Width", "64px");
                actions.AddComponentParameter(20, "Height", "40px");
                actions.AddComponentParameter(21, "Class", "ml-2");
                actions.CloseComponent();
                actions.AddMarkupContent(22, "\r\n    ");
                actions.OpenComponent<MudSkeleton>(23);
                actions.AddComponentParameter(24, "Width", "105px");
                actions.AddComponentParameter(25, "Height", "40px");
                actions.AddComponentParameter(26, "Class", "ml-3");
                actions.CloseComponent();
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
    }
}
