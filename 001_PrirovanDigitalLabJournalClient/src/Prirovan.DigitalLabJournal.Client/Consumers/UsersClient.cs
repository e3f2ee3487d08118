using Prirovan.DigitalLabJournal.Client.Contracts.Consumers;
using Prirovan.DigitalLabJournal.Client.Features.Identity.Users.Queries.GetUserPermissions;
using Prirovan.DigitalLabJournal.Client.Infrastructure.Abstractions.Api;
using Prirovan.DigitalLabJournal.CrossCutting;
using Prirovan.DigitalLabJournal.CrossCutting.Endpoints;

namespace Prirovan.DigitalLabJournal.Client.Consumers;

public sealed class UsersClient : IUsersClient
{
    private readonly IApiService _apiService;
    private readonly UserEndpoints _endpoints;

    public UsersClient(IApiService apiService, UserEndpoints endpoints)
    {
        _apiService = apiService;
        _endpoints = endpoints;
    }

    public Task<ApiResponseWrapper<GetUserPermissionsResponse>> GetUserPermissions(GetUserPermissionsQuery request) =>
        _apiService.Get<GetUserPermissionsResponse>(_endpoints.GetUserPermissions(request.UserId, request.LoadingOnDemand));
}
