/*
 * Renders the client application version from the injected TestEnvironmentManager as bare text
 * with no wrapping element. The surrounding layout therefore decides how it looks.
 */
using Microsoft.AspNetCore.Components;
using MudBlazor;
using Prirovan.DigitalLabJournal.Client.Contracts.Managers;
using Prirovan.DigitalLabJournal.Client.Contracts.Services;
using Prirovan.DigitalLabJournal.Client.Helpers;
using Prirovan.DigitalLabJournal.Client.Services;

namespace Prirovan.DigitalLabJournal.Client.Layouts.Components;

public class AppVersion : ComponentBase
{
    /// <summary>
    /// The service must be registered in the container, because Blazor throws when the component is
    /// created if an injected service can't be resolved.
    /// </summary>
    [Inject]
    private Client.Infrastructure.TestEnvironment.TestEnvironmentManager _testEnvironmentManager { get; set; } = default!;
    protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
    {
        // A null, empty or whitespace-only version produces no output at all, so no blank text
        // node is added to the layout.
        if (!string.IsNullOrWhiteSpace(_testEnvironmentManager.ClientAppVersion))
        {
            __builder.AddContent(0, _testEnvironmentManager.ClientAppVersion);
        }
    }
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
