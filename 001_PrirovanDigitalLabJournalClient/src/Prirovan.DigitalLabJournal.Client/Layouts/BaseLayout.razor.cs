/*
 * Renders the application's full page frame. It puts the MudBlazor theme, popover and snackbar
 * providers at the top of the tree, then a MudLayout holding an app bar and a main content area
 * where the routed page (Body) is placed. The app bar's CSS class comes from the test environment
 * manager. The bar's children appear in this order: logo, environment info, spacer, version and
 * language switcher. Nested RenderFragment lambdas supply each component's child content.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using MudBlazor;
using Prirovan.DigitalLabJournal.Client.Contracts.Managers;
using Prirovan.DigitalLabJournal.Client.Contracts.Services;
using Prirovan.DigitalLabJournal.Client.Helpers;
using Prirovan.DigitalLabJournal.Client.Infrastructure.TestEnvironment;
using Prirovan.DigitalLabJournal.Client.Services;

namespace Prirovan.DigitalLabJournal.Client.Layouts
{
    public class BaseLayout : LayoutComponentBase
    {
        [Inject]
        private TestEnvironmentManager _testEnvironmentManager { get; set; } = default!;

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
        /// Runs on every render of the layout, so a new DrasalixClientTheme object is created each
        /// time and its Theme is passed on.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Sequence numbers are fixed literals that are unique within this method, and Blazor
            // matches frames across renders by them; a new frame needs its own constant, never a
            // value computed at runtime.
            builder.OpenComponent<MudThemeProvider>(0);
            builder.AddComponentParameter(1, "Theme", new DrasalixClientTheme().Theme);
            builder.CloseComponent();
            // These markup frames carry only line breaks and indentation whitespace; they add no
            // visible elements.
            builder.AddMarkupContent(2, "\r\n");
            builder.OpenComponent<MudPopoverProvider>(3);
            builder.CloseComponent();
            builder.AddMarkupContent(4, "\r\n");
            // MudBlazor snackbars need this provider in the tree; the provider sits outside
            // MudLayout, so every page under this layout can raise them.
            builder.OpenComponent<MudSnackbarProvider>(5);
            builder.CloseComponent();
            builder.AddMarkupContent(6, "\r\n\r\n");

            builder.OpenComponent<MudLayout>(7);
            builder.AddAttribute(8, "ChildContent", (RenderFragment)(layoutBuilder =>
            {
                layoutBuilder.OpenComponent<MudAppBar>(9);
                // AppBarClass is read during rendering, so a change to it appears only after the
                // layout re-renders.
                layoutBuilder.AddComponentParameter(10, "Class", _testEnvironmentManager.AppBarClass);
                layoutBuilder.AddAttribute(11, "ChildContent", (RenderFragment)(appBarBuilder =>
                {
                    appBarBuilder.OpenComponent<Components.AppLogo>(12);
                    appBarBuilder.CloseComponent();
                    appBarBuilder.AddMarkupContent(13, "\r\n        ");
                    appBarBuilder.OpenComponent<Components.EnviromentInfo>(14);
                    appBarBuilder.CloseComponent();
                    appBarBuilder.AddMarkupContent(15, "\r\n        ");
                    // The spacer takes the free width, which pushes the version and the language
                    // switcher to the right end of the bar.
                    appBarBuilder.OpenComponent<MudSpacer>(16);
                    appBarBuilder.CloseComponent();
                    appBarBuilder.AddMarkupContent(17, "\r\n        ");
                    appBarBuilder.OpenComponent<Components.AppVersion>(18);
                    appBarBuilder.CloseComponent();
                    appBarBuilder.AddMarkupContent(19, "\r\n        ");
                    appBarBuilder.OpenComponent<Components.LanguageSwitcher>(20);
                    appBarBuilder.CloseComponent();
                }));
                layoutBuilder.CloseComponent();
                layoutBuilder.AddMarkupContent(21, "\r\n    ");

                layoutBuilder.OpenComponent<MudMainContent>(22);
                layoutBuilder.AddAttribute(23, "ChildContent", (RenderFragment)(contentBuilder =>
                {
                    // Body is the page content that the router supplies to this layout.
                    contentBuilder.AddContent(24, Body);
                }));
                layoutBuilder.CloseComponent();
            }));
            builder.CloseComponent();
        }
    }
}
