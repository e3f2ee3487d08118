/*
 * Fetches permissions with a GET. The URL is built by PermissionEndpoints from the query's Id and
 * LoadingOnDemand, so the query object is never sent as a body.
 */
using Prirovan.DigitalLabJournal.Client.Contracts.Consumers;
using Prirovan.DigitalLabJournal.Client.Features.Identity.Permissions.Queries.GetPermissions;
using Prirovan.DigitalLabJournal.Client.Infrastructure.Abstractions.Api;
using Prirovan.DigitalLabJournal.CrossCutting;
using Prirovan.DigitalLabJournal.CrossCutting.Endpoints;

namespace Prirovan.DigitalLabJournal.Client.Consumers;

public sealed class PermissionsClient : IPermissionsClient
{
    private readonly IApiService _apiService;
    private readonly PermissionEndpoints _endpoints;

    public PermissionsClient(IApiService apiService, PermissionEndpoints endpoints)
    {
        _apiService = apiService;
        _endpoints = endpoints;
    }

    /// <summary>
    /// Only those two fields reach the server; any other field on the query does not.
    /// </summary>
    public Task<ApiResponseWrapper<GetPermissionsResponse>> GetPermissions(GetPermissionsQuery request) =>
        _apiService.Get<GetPermissionsResponse>(_endpoints.GetPermissions(request.Id, request.LoadingOnDemand));
}
