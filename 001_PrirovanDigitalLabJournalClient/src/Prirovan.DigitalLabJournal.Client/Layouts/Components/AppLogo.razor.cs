/*
 * Shows the application title as a localized h6-style heading inside a MudHidden, which renders it
 * only from the medium breakpoint upward. BuildRenderTree builds the tree directly: the
 * MudHidden's child content holds a MudText, and the MudText's own child content holds the
 * localized string. The framework resolves the injected properties before the first render.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Localization;
using MudBlazor;
using Prirovan.DigitalLabJournal.Client.Contracts.Managers;
using Prirovan.DigitalLabJournal.Client.Contracts.Services;
using Prirovan.DigitalLabJournal.Client.Helpers;
using Prirovan.DigitalLabJournal.Client.Services;

namespace Prirovan.DigitalLabJournal.Client.Layouts.Components;

public class AppLogo : ComponentBase
{
    /// <summary>
    /// Sequence numbers 0 through 9 identify each frame when renders are compared, so each must
    /// stay unique and tied to its position. Renumbering or reusing one makes the comparison match
    /// the wrong frames.
    /// </summary>
    protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
    {
        __builder.OpenComponent<global::MudBlazor.MudHidden>(0);
        // With Invert set, MudHidden shows its content only at the given breakpoint instead of
        // hiding it there. On screens narrower than medium, nothing is rendered.
        __builder.AddComponentParameter(1, "Invert", (object)Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<bool>(true));
        __builder.AddComponentParameter(2, "Breakpoint", (object)Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::MudBlazor.Breakpoint>(global::MudBlazor.Breakpoint.MdAndUp));
        __builder.AddAttribute(3, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)(__builder2 =>
        {
            __builder2.OpenComponent<global::MudBlazor.MudText>(4);
            __builder2.AddComponentParameter(5, "Typo", (object)Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::MudBlazor.Typo>(global::MudBlazor.Typo.h6));
            __builder2.AddComponentParameter(6, "Class", (object)"");
            __builder2.AddComponentParameter(7, "Style", (object)"letter-spacing: .15rem; font-weight: 300; font-size: 24px; user-select: none;");
            __builder2.AddAttribute(8, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)(__builder3 =>
            {
                // The English title is also the resource key, and IStringLocalizer returns the key
                // itself when no localized resource exists, so the title still appears.
                __builder3.AddContent(9, (string)_localizer["Prirovan Digital-Lab-Journal"]);
            }));
            __builder2.CloseComponent();
        }));
        __builder.CloseComponent();
    }
    [Inject]
    IStringLocalizer<AppLogo> _localizer { get; set; } = default!;
    [Inject]
    NavigationHistory _navigationHistory { get; set; } = default!;
    [Inject]
    NavigationManager _navigationManager { get; set; } = default!;
    [Inject]
    ISnackbar _snackbar { get; set; } = default!;
    [Inject]
    IDialogService _dialogService { get; set; } = default!;
    [Inject]
    IBreadcrumbService _breadcrumbService { get; set; } = default!;
    [Inject]
    ClientNavigationUrls _clientUrls { get; set; } = default!;
    [Inject]
    IAppStateManager _appStateManager { get; set; } = default!;
}
