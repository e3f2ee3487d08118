/*
 * Renders a bare page frame. It uses the same theme and popover provider as the full layout but
 * has no snackbar provider and no app bar. The routed page (Body) is placed directly inside
 * MudMainContent, with its top padding removed.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using MudBlazor;
using Prirovan.DigitalLabJournal.Client.Contracts.Managers;
using Prirovan.DigitalLabJournal.Client.Contracts.Services;
using Prirovan.DigitalLabJournal.Client.Helpers;
using Prirovan.DigitalLabJournal.Client.Services;

namespace Prirovan.DigitalLabJournal.Client.Layouts
{
    public class EmptyLayout : LayoutComponentBase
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
        private IBreadcrumbService _breadcrumbService { get; set; } = default!;

        [Inject]
        private ClientNavigationUrls _clientUrls { get; set; } = default!;

        [Inject]
        private IAppStateManager _appStateManager { get; set; } = default!;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // A new theme object is built on every render, as in the full layout.
            builder.OpenComponent<MudThemeProvider>(0);
            builder.AddComponentParameter(1, "Theme", new DrasalixClientTheme().Theme);
            builder.CloseComponent();
            builder.AddMarkupContent(2, "\r\n");
            builder.OpenComponent<MudPopoverProvider>(3);
            builder.CloseComponent();
            builder.AddMarkupContent(4, "\r\n");

            // Sequence numbers here are local to this method, so they restart at 0 independently
            // of the other layout.
            builder.OpenComponent<MudLayout>(5);
            builder.AddAttribute(6, "ChildContent", (RenderFragment)(layoutBuilder =>
            {
                layoutBuilder.OpenComponent<MudMainContent>(7);
                // "pt-0" sets the top padding to zero, because no app bar sits above the content
                // here.
                layoutBuilder.AddComponentParameter(8, "Class", "pt-0");
                layoutBuilder.AddAttribute(9, "ChildContent", (RenderFragment)(contentBuilder =>
                {
                    // Body is the routed page content, placed as the only child of the main
                    // content area.
                    contentBuilder.AddContent(10, Body);
                }));
                layoutBuilder.CloseComponent();
            }));
            builder.CloseComponent();
        }
    }
}
