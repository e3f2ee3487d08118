/*
 * Declares a component whose only content is a set of injected services; it overrides nothing, so
 * it renders no markup of its own.
 */
using Microsoft.AspNetCore.Components;
using MudBlazor;
using Prirovan.DigitalLabJournal.Client.Contracts.Managers;
using Prirovan.DigitalLabJournal.Client.Contracts.Services;
using Prirovan.DigitalLabJournal.Client.Helpers;
using Prirovan.DigitalLabJournal.Client.Services;

namespace Prirovan.DigitalLabJournal.Client.Pages.JournalPages.Journals;

/// <summary>
/// Every property is private and marked Inject, so the renderer fills them when the component is
/// created and nothing outside can read them.
/// </summary>
public class _Imports : ComponentBase
{
    [Inject]
    private NavigationHistory _navigationHistory { get; set; } = null!;

    [Inject]
    private NavigationManager _navigationManager { get; set; } = null!;

    [Inject]
    private ISnackbar _snackbar { get; set; } = null!;

    [Inject]
    private IDialogService _dialogService { get; set; } = null!;

    [Inject]
    private IBreadcrumbService _breadcrumbService { get; set; } = null!;

    [Inject]
    private ClientNavigationUrls _clientUrls { get; set; } = null!;

    [Inject]
    private IAppStateManager _appStateManager { get; set; } = null!;
}
