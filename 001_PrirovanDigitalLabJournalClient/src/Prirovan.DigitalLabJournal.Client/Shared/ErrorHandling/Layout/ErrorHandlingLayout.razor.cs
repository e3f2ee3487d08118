/*
 * Builds the error-page layout in code rather than markup. An RTL provider wraps the theme,
 * popover and snackbar providers and a MudLayout. Inside it, an app bar shows the logo,
 * environment info, version, a divider and the language switcher, and a full-width container shows
 * the routed Body. Text direction is taken from the current culture at initialization. Each
 * nesting level is a separate method passed in as a RenderFragment.
 */
namespace Prirovan.DigitalLabJournal.Client.Shared.ErrorHandling.Layout;
using System.Globalization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using MudBlazor;
using Prirovan.DigitalLabJournal.Client.Contracts.Managers;
using Prirovan.DigitalLabJournal.Client.Contracts.Services;
using Prirovan.DigitalLabJournal.Client.Helpers;
using Prirovan.DigitalLabJournal.Client.Infrastructure.TestEnvironment;
using Prirovan.DigitalLabJournal.Client.Layouts;
using Prirovan.DigitalLabJournal.Client.Layouts.Components;
using Prirovan.DigitalLabJournal.Client.Services;

public class ErrorHandlingLayout : LayoutComponentBase
{
    [Inject] private TestEnvironmentManager _testEnvironmentManager { get; set; } = null!;
    [Inject] private NavigationHistory _navigationHistory { get; set; } = null!;
    [Inject] private NavigationManager _navigationManager { get; set; } = null!;
    [Inject] private ISnackbar _snackbar { get; set; } = null!;
    [Inject] private IDialogService _dialogService { get; set; } = null!;
    [Inject] private IBreadcrumbService _breadcrumbService { get; set; } = null!;
    [Inject] private ClientNavigationUrls _clientUrls { get; set; } = null!;
    [Inject] private IAppStateManager _appStateManager { get; set; } = null!;
    /// <summary>
    /// The theme object is created once per layout instance and passed to MudThemeProvider on every
    /// render.
    /// </summary>
    private MudTheme _defaultTheme = new DrasalixClientTheme().Theme;
    protected bool IsRightToLeft { get; set; }

    /// <summary>
    /// Direction is read once, so a later culture change takes effect only in a new layout
    /// instance.
    /// </summary>
    protected override void OnInitialized()
    {
        CultureInfo culture = CultureInfo.CurrentCulture;
        IsRightToLeft = culture.TextInfo.IsRightToLeft;
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Sequence numbers keep rising across the helper methods, but each RenderFragment has its
        // own sequence space; they only need to be distinct and stable within one method.
        builder.OpenComponent<MudRTLProvider>(0);
        builder.AddComponentParameter(1, "RightToLeft", IsRightToLeft);
        builder.AddAttribute(2, "ChildContent", new RenderFragment(RenderProviders));
        builder.CloseComponent();
    }

    private void RenderProviders(RenderTreeBuilder builder)
    {
        // These MudBlazor providers sit inside the RTL provider and next to MudLayout, so theming,
        // popovers and snackbars are available on error pages too.
        builder.OpenComponent<MudThemeProvider>(3);
        builder.AddComponentParameter(4, "Theme", _defaultTheme);
        builder.CloseComponent();

        builder.OpenComponent<MudPopoverProvider>(6);
        builder.CloseComponent();

        builder.OpenComponent<MudSnackbarProvider>(8);
        builder.CloseComponent();

        builder.OpenComponent<MudLayout>(10);
        builder.AddAttribute(11, "ChildContent", new RenderFragment(RenderLayoutContent));
        builder.CloseComponent();
    }

    private void RenderLayoutContent(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudAppBar>(12);
        // The app bar's CSS class comes from TestEnvironmentManager, so its look can vary by
        // environment.
        builder.AddComponentParameter(13, "Class", _testEnvironmentManager.AppBarClass);
        builder.AddAttribute(14, "ChildContent", new RenderFragment(RenderAppBarContent));
        builder.CloseComponent();

        builder.OpenComponent<MudMainContent>(29);
        builder.AddAttribute(30, "ChildContent", new RenderFragment(RenderMainContent));
        builder.CloseComponent();
    }

    private void RenderAppBarContent(RenderTreeBuilder builder)
    {
        builder.OpenComponent<AppLogo>(15);
        builder.CloseComponent();

        builder.OpenComponent<EnviromentInfo>(17);
        builder.CloseComponent();

        builder.OpenComponent<MudSpacer>(19);
        builder.CloseComponent();

        builder.OpenComponent<AppVersion>(21);
        builder.CloseComponent();

        builder.OpenComponent<MudDivider>(23);
        builder.AddComponentParameter(24, "Vertical", true);
        builder.AddComponentParameter(25, "FlexItem", true);
        builder.CloseComponent();

        builder.OpenComponent<LanguageSwitcher>(27);
        builder.CloseComponent();
    }

    private void RenderMainContent(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudContainer>(31);
        // The !important rule overrides MudContainer's own max-width so the error content spans
        // the full width.
        builder.AddComponentParameter(32, "Style", "max-width:none!important");
        builder.AddAttribute(33, "ChildContent", new RenderFragment(containerBuilder => containerBuilder.AddContent(34, Body)));
        builder.CloseComponent();
    }
}
