/*
 * Shows the current environment and tenant as small dark chips, each only when its name is not
 * null, empty or whitespace. OnInitialized copies both names from the injected
 * TestEnvironmentManager once, and BuildRenderTree reads those copies on every render. Later
 * changes in the manager therefore appear only if the properties are reassigned and the component
 * renders again. The environment chip holds two MudHidden regions tied to the same MdAndUp
 * breakpoint but with opposite Invert flags, so exactly one of them shows at any viewport width.
 */
using Humanizer;
using Microsoft.AspNetCore.Components;
using MudBlazor;

namespace Prirovan.DigitalLabJournal.Client.Layouts.Components;

#nullable enable
public class EnviromentInfo : ComponentBase
{
    protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
    {
        // Each chip is guarded separately, so either, both or neither may render. A
        // whitespace-only name counts as absent.
        if (!string.IsNullOrWhiteSpace(EnvironmentName))
        {
            // The integer arguments are the render tree sequence numbers Blazor diffs by. Each
            // must stay unique within this method, which is why the tenant chip continues at 15
            // instead of reusing values.
            __builder.OpenComponent<MudChip<string>>(0);
            __builder.AddComponentParameter(1, "Color", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::MudBlazor.Color?>(Color.Dark));
            __builder.AddComponentParameter(2, "Size", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::MudBlazor.Size?>(Size.Small));
            __builder.AddAttribute(3, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder2) =>
            {
                // With Invert false, MudHidden hides its content at MdAndUp, so narrow viewports
                // see this abbreviated text.
                __builder2.OpenComponent<MudHidden>(4);
                __builder2.AddComponentParameter(5, "Invert", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<bool>(false));
                __builder2.AddComponentParameter(6, "Breakpoint", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::MudBlazor.Breakpoint>(Breakpoint.MdAndUp));
                __builder2.AddAttribute(7, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder3) =>
                {
                    // Humanizer's Truncate keeps at most four characters, counting its ellipsis.
                    // For example, "Staging" becomes "Sta…", while "Dev" or "Prod" stay unchanged.
                    __builder3.AddContent(8, Humanizer.TruncateExtensions.Truncate(EnvironmentName, 4));
                }
                ));
                __builder2.CloseComponent();
                __builder2.AddMarkupContent(9, "\r\n        ");
                // Inverted, this region shows only at MdAndUp, where the full name has room.
                __builder2.OpenComponent<MudHidden>(10);
                __builder2.AddComponentParameter(11, "Invert", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<bool>(true));
                __builder2.AddComponentParameter(12, "Breakpoint", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::MudBlazor.Breakpoint>(Breakpoint.MdAndUp));
                __builder2.AddAttribute(13, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder3) =>
                {
                    __builder3.AddContent(14, EnvironmentName);
                }
                ));
                __builder2.CloseComponent();
            }
            ));
            __builder.CloseComponent();
        }
        if (!string.IsNullOrWhiteSpace(TenantName))
        {
            __builder.OpenComponent<MudChip<string>>(15);
            __builder.AddComponentParameter(16, "Color", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::MudBlazor.Color?>(Color.Dark));
            __builder.AddComponentParameter(17, "Size", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::MudBlazor.Size?>(Size.Small));
            __builder.AddAttribute(18, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder2) =>
            {
                __builder2.AddContent(19, TenantName);
            }
            ));
            __builder.CloseComponent();
        }
    }
    protected override void OnInitialized()
    {
        base.OnInitialized();

        // This runs before the first render, so the initial render already sees both names. They
        // are read only here and not refreshed afterwards.
        EnvironmentName = _testEnvironmentManager.EnvironmentName;
        TenantName = _testEnvironmentManager.TenantName;
    }
    [Inject] private Infrastructure.TestEnvironment.TestEnvironmentManager _testEnvironmentManager { get; set; } = default!;
    [Inject] private Prirovan.DigitalLabJournal.Client.Services.NavigationHistory _navigationHistory { get; set; } = default!;
    [Inject] private NavigationManager _navigationManager { get; set; } = default!;
    [Inject] private ISnackbar _snackbar { get; set; } = default!;
    [Inject] private IDialogService _dialogService { get; set; } = default!;
    [Inject] private Prirovan.DigitalLabJournal.Client.Contracts.Services.IBreadcrumbService _breadcrumbService { get; set; } = default!;
    [Inject] private Prirovan.DigitalLabJournal.Client.Helpers.ClientNavigationUrls _clientUrls { get; set; } = default!;
    [Inject] private Prirovan.DigitalLabJournal.Client.Contracts.Managers.IAppStateManager _appStateManager { get; set; } = default!;
    public string? TenantName { get; set; }
    public string? EnvironmentName { get; set; }
    
}
