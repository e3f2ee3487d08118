/*
 * Administers users through IApiService at UserEndpoints URLs: listing, create, get, update,
 * delete, and reading and granting per-user permissions. GetUser and DeleteUser take the id as a
 * string argument. UpdateUser and GrantOrRevokeUserPermissions read the id from their command
 * instead and send that command as the PUT body. GetUsers returns the whole UserItem list, with no
 * paging arguments in this client.
 */
using Prirovan.DigitalLabJournal.Application.Features.Identity.Users.Commands.CreateUser;
using Prirovan.DigitalLabJournal.Application.Features.Identity.Users.Commands.GrantOrRevokeUserPermissions;
using Prirovan.DigitalLabJournal.Application.Features.Identity.Users.Commands.UpdateUser;
using Prirovan.DigitalLabJournal.Application.Features.Identity.Users.Queries.GetUserForEdit;
using Prirovan.DigitalLabJournal.Application.Features.Identity.Users.Queries.GetUsers;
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

    /// <summary>
    /// Only UserId and LoadingOnDemand reach the server, both inside the URL.
    /// </summary>
    public Task<ApiResponseWrapper<GetUserPermissionsResponse>> GetUserPermissions(GetUserPermissionsQuery request) =>
        _apiService.Get<GetUserPermissionsResponse>(_endpoints.GetUserPermissions(request.UserId, request.LoadingOnDemand));

    public Task<ApiResponseWrapper<List<UserItem>>> GetUsers() =>
        _apiService.Get<List<UserItem>>(_endpoints.GetUsers());

    public Task<ApiResponseWrapper<CreateUserResponse>> CreateUser(CreateUserCommand request) =>
        _apiService.Post<CreateUserCommand, CreateUserResponse>(_endpoints.CreateUser(), request);

    public Task<ApiResponseWrapper<GetUserForEditResponse>> GetUser(string userId) =>
        _apiService.Get<GetUserForEditResponse>(_endpoints.GetUser(userId));

    /// <summary>
    /// Id is marked non-null with !, so a null Id is passed to UserEndpoints.UpdateUser without any
    /// check here.
    /// </summary>
    public Task<ApiResponseWrapper<string>> UpdateUser(UpdateUserCommand request) =>
        _apiService.Put<UpdateUserCommand, string>(_endpoints.UpdateUser(request.Id!), request);

    /// <summary>
    /// A DELETE with no body; the reply is read as a string.
    /// </summary>
    public Task<ApiResponseWrapper<string>> DeleteUser(string userId) =>
        _apiService.Delete<string>(_endpoints.DeleteUser(userId));

    /// <summary>
    /// The user id goes in the URL and the full command goes as the PUT body.
    /// </summary>
    public Task<ApiResponseWrapper<string>> GrantOrRevokeUserPermissions(GrantOrRevokeUserPermissionsCommand request) =>
        _apiService.Put<GrantOrRevokeUserPermissionsCommand, string>(_endpoints.GrantOrRevokeUserPermissions(request.UserId), request);
}
