/*
 * A Blazor component that receives seven services through property injection and renders no
 * markup; the framework sets the injected properties before the component's lifecycle methods run.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using MudBlazor;
using Prirovan.DigitalLabJournal.Client.Contracts.Managers;
using Prirovan.DigitalLabJournal.Client.Contracts.Services;
using Prirovan.DigitalLabJournal.Client.Helpers;
using Prirovan.DigitalLabJournal.Client.Services;

namespace Prirovan.DigitalLabJournal.Client.Pages.JournalPages.Tablegenerator;

public class _Imports : ComponentBase
{
    /// <summary>
    /// The default! initializer only quiets nullable warnings; the framework assigns each [Inject]
    /// property and throws if no matching service is registered.
    /// </summary>
    [Inject] private NavigationHistory _navigationHistory { get; set; } = default!;
    [Inject] private NavigationManager _navigationManager { get; set; } = default!;
    [Inject] private ISnackbar _snackbar { get; set; } = default!;
    [Inject] private IDialogService _dialogService { get; set; } = default!;
    [Inject] private IBreadcrumbService _breadcrumbService { get; set; } = default!;
    [Inject] private ClientNavigationUrls _clientUrls { get; set; } = default!;
    [Inject] private IAppStateManager _appStateManager { get; set; } = default!;

    /// <summary>
    /// An empty override writes nothing to the render tree, so the component produces no output
    /// wherever it appears.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
    }
}
