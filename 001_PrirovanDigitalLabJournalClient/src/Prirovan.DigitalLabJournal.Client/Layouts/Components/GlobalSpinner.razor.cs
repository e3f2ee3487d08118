/*
 * Renders a thin indeterminate progress bar that a parent shows or hides through the Visible
 * parameter. Each render also emits a style block that forces zero margin on every element with
 * the mud-progress-linear class on the page, not only on this bar.
 */
using Microsoft.AspNetCore.Components;
using MudBlazor;

namespace Prirovan.DigitalLabJournal.Client.Layouts.Components;

#nullable enable
public class GlobalSpinner : ComponentBase
{
    [Parameter]
    public bool Visible { get; set; }
    [Inject] private Prirovan.DigitalLabJournal.Client.Services.NavigationHistory _navigationHistory { get; set; } = default!;
    [Inject] private NavigationManager _navigationManager { get; set; } = default!;
    [Inject] private ISnackbar _snackbar { get; set; } = default!;
    [Inject] private IDialogService _dialogService { get; set; } = default!;
    [Inject] private Prirovan.DigitalLabJournal.Client.Contracts.Services.IBreadcrumbService _breadcrumbService { get; set; } = default!;
    [Inject] private Prirovan.DigitalLabJournal.Client.Helpers.ClientNavigationUrls _clientUrls { get; set; } = default!;
    [Inject] private Prirovan.DigitalLabJournal.Client.Contracts.Managers.IAppStateManager _appStateManager { get; set; } = default!;
    protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
    {
        __builder.AddMarkupContent(0, "<style>\r\n    .mud-progress-linear {\r\n        margin: 0 !important;\r\n    }\r\n</style>\r\n\r\n");
        __builder.OpenComponent<MudProgressLinear>(1);
        __builder.AddComponentParameter(2, "Color", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::MudBlazor.Color>(Color.Error));
        // Toggling CSS visibility instead of removing the component keeps the bar in the layout
        // while it is hidden. The content below therefore does not jump when loading starts or
        // stops.
        __builder.AddComponentParameter(3, "Style", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>(Visible ? "visibility:visible" : "visibility:hidden"));
        // Indeterminate mode animates continuously without a value, since no progress amount is
        // tracked here.
        __builder.AddComponentParameter(4, "Indeterminate", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<bool>(true));
        __builder.AddComponentParameter(5, "Class", "my-7");
        __builder.CloseComponent();
    }
}
