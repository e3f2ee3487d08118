/*
 * Declares a component that receives seven injected services but defines no parameters, markup or
 * lifecycle logic. Because ComponentBase's default render tree is empty, rendering it produces no
 * output.
 */
using Microsoft.AspNetCore.Components;
using MudBlazor;
using Prirovan.DigitalLabJournal.Client.Contracts.Managers;
using Prirovan.DigitalLabJournal.Client.Contracts.Services;
using Prirovan.DigitalLabJournal.Client.Helpers;
using Prirovan.DigitalLabJournal.Client.Services;

namespace Prirovan.DigitalLabJournal.Client.Pages.JournalPages.Journaldesigner;

public class _Imports : ComponentBase
{
    [Inject] private NavigationHistory _navigationHistory { get; set; }

    [Inject] private NavigationManager _navigationManager { get; set; }

    [Inject] private ISnackbar _snackbar { get; set; }

    [Inject] private IDialogService _dialogService { get; set; }

    [Inject] private IBreadcrumbService _breadcrumbService { get; set; }

    [Inject] private ClientNavigationUrls _clientUrls { get; set; }

    [Inject] private IAppStateManager _appStateManager { get; set; }
}
