/*
 * Fetches departments through DepartmentsManager.GetAll, with its flag set to true and no
 * cancellation. It stores the result in local storage under the Departments key, replacing any
 * earlier value.
 */
using Blazored.LocalStorage;
using Prirovan.DigitalLabJournal.Client.Infrastructure.Departments;

namespace Prirovan.DigitalLabJournal.Client.Services;

public sealed class InitiatorManager
{
    private readonly DepartmentsManager _departmentsManager;
    private readonly ILocalStorageService _localStorageService;

    public InitiatorManager(DepartmentsManager departmentsManager, ILocalStorageService localStorageService)
    {
        _departmentsManager = departmentsManager;
        _localStorageService = localStorageService;
    }

    public async Task LoadDefaultValues()
    {
        var departments = await _departmentsManager.GetAll(true, CancellationToken.None);
        await _localStorageService.SetItemAsync("Departments", departments);
    }
}
