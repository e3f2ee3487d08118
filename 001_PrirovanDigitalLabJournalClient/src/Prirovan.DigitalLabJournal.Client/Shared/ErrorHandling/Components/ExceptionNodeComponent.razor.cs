/*
 * Renders one exception node as a MudBlazor tree view item labelled with its Message. When the
 * node has an InnerException, it nests another ExceptionNodeComponent for it, so an exception
 * chain shows as nested items ending at the first node without an inner exception.
 */
namespace Prirovan.DigitalLabJournal.Client.Shared.ErrorHandling.Components;
using CrossCutting.Utilities;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using MudBlazor;
using Prirovan.DigitalLabJournal.Client.Contracts.Managers;
using Prirovan.DigitalLabJournal.Client.Contracts.Services;
using Prirovan.DigitalLabJournal.Client.Helpers;
using Prirovan.DigitalLabJournal.Client.Services;

public class ExceptionNodeComponent : ComponentBase
{
    [Parameter] public ExceptionNode Node { get; set; }
    [Inject] private NavigationHistory _navigationHistory { get; set; } = null!;
    [Inject] private NavigationManager _navigationManager { get; set; } = null!;
    [Inject] private ISnackbar _snackbar { get; set; } = null!;
    [Inject] private IDialogService _dialogService { get; set; } = null!;
    [Inject] private IBreadcrumbService _breadcrumbService { get; set; } = null!;
    [Inject] private ClientNavigationUrls _clientUrls { get; set; } = null!;
    [Inject] private IAppStateManager _appStateManager { get; set; } = null!;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Node must be set before rendering, because Node.Message is read unconditionally.
        builder.OpenComponent<MudTreeViewItem<string>>(0);
        builder.AddComponentParameter(1, "Value", Node.Message);

        if (Node.InnerException != null)
        {
            // The child fragment has its own sequence space, so numbers 3 and 4 only need to be
            // distinct within it. The nesting depth equals the length of the inner-exception
            // chain.
            builder.AddAttribute(2, "ChildContent", new RenderFragment(childBuilder =>
            {
                childBuilder.OpenComponent<ExceptionNodeComponent>(3);
                childBuilder.AddComponentParameter(4, "Node", Node.InnerException);
                childBuilder.CloseComponent();
            }));
        }

        builder.CloseComponent();
    }
}
