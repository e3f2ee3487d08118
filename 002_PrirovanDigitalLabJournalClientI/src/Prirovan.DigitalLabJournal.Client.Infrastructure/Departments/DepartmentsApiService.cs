/*
 * Fetches departments from the server. The includeUsers flag goes to the endpoint builder, which
 * decides the exact route or query, so one GET serves both the plain and the user-expanded
 * listing. The raw response wrapper goes back to the manager.
 */
using Prirovan.DigitalLabJournal.Application.Departments;
using Prirovan.DigitalLabJournal.Client.Infrastructure.Abstractions.Api;
using Prirovan.DigitalLabJournal.CrossCutting;
using Prirovan.DigitalLabJournal.CrossCutting.Endpoints;

namespace Prirovan.DigitalLabJournal.Client.Infrastructure.Departments;

public sealed class DepartmentsApiService : IDepartmentsApiService
{
    private readonly IApiService _httpService;
    private readonly DepartmentEndpoints _endpoints;

    public DepartmentsApiService(IApiService httpService, DepartmentEndpoints departmentEndpoints)
    {
        _httpService = httpService;
        _endpoints = departmentEndpoints;
    }

    public async Task<ApiResponseWrapper<List<DepartmentResponse>>> GetAll(bool includeUsers, CancellationToken cancellationToken)
    {
        var searchDepartmentEndpoint = _endpoints.GetAll(includeUsers);

        return await _httpService.Get<List<DepartmentResponse>>(searchDepartmentEndpoint, cancellationToken: cancellationToken);
    }
}
