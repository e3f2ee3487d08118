/*
 * Wraps Blazor's NavigationManager behind INavigationService and exposes only a plain NavigateTo
 * without a forced reload.
 */
using Microsoft.AspNetCore.Components;
using Prirovan.DigitalLabJournal.Client.Contracts.Services;

namespace Prirovan.DigitalLabJournal.Client.Services;

public sealed class NavigationService : INavigationService
{
    private readonly NavigationManager _navigationManager;

    public NavigationService(NavigationManager navigationManager)
    {
        _navigationManager = navigationManager;
    }

    public void NavigateTo(string url) => _navigationManager.NavigateTo(url);
}
