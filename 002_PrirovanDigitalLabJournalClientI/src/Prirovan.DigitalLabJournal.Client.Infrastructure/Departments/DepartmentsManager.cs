/*
 * Unwraps the department API response for UI callers and passes includeUsers through unchanged. On
 * a success status the payload is returned. Otherwise the error is shown through the snackbar
 * provider and a new empty list is returned, so a failed call looks like "no departments" to the
 * caller.
 */
using Prirovan.DigitalLabJournal.Application.Departments;
using Prirovan.DigitalLabJournal.Client.Infrastructure.Abstractions.Api;
using Prirovan.DigitalLabJournal.Client.Infrastructure.Provider;

namespace Prirovan.DigitalLabJournal.Client.Infrastructure.Departments;

public sealed class DepartmentsManager : IApiManager
{
    private readonly IDepartmentsApiService _departmentsApi;
    private readonly SnackbarManagerApiExceptionProvider _snackBarProvider;

    public DepartmentsManager(IDepartmentsApiService departmentsApi, SnackbarManagerApiExceptionProvider snackBarProvider)
    {
        _snackBarProvider = snackBarProvider;
        _departmentsApi = departmentsApi;
    }

    public async Task<List<DepartmentResponse>> GetAll(bool includeUsers, CancellationToken cancellationToken)
    {
        var result = await _departmentsApi.GetAll(includeUsers, cancellationToken);

        if (result.IsSuccessStatusCode)
        {
            return result.Payload;
        }

        _snackBarProvider.ShowError(result.ApiErrorResponse);

        return new List<DepartmentResponse>();
    }

}
