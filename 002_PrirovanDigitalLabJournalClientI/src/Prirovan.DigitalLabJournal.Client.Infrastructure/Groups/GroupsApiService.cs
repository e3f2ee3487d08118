/*
 * Implements the group contract as thin calls through the generic IApiService. Each method asks
 * GroupEndpoints for the URL of the operation, passes the id or request body along, and returns
 * the wrapper untouched. No error handling or mapping happens here, so a failure reaches callers
 * such as GroupsManager as a wrapper, and they decide how to report it.
 */
using Prirovan.DigitalLabJournal.Application.Groups;
using Prirovan.DigitalLabJournal.Application.Groups.AddGroups;
using Prirovan.DigitalLabJournal.Application.Groups.EditGroup;
using Prirovan.DigitalLabJournal.Client.Infrastructure.Abstractions.Api;
using Prirovan.DigitalLabJournal.CrossCutting;
using Prirovan.DigitalLabJournal.CrossCutting.Endpoints;

namespace Prirovan.DigitalLabJournal.Client.Infrastructure.Groups;

public sealed class GroupsApiService : IGroupsApiService
{
    private readonly IApiService _httpService;
    /// <summary>
    /// Builds the URL for each group operation from the group id where one is needed.
    /// </summary>
    private readonly GroupEndpoints _endpoint;

    public GroupsApiService(IApiService httpService, GroupEndpoints endpoint)
    {
        _httpService = httpService;
        _endpoint = endpoint;
    }

    public async Task<ApiResponseWrapper<List<GroupResponse>>> GetAll(CancellationToken cancellationToken)
    {
        // The token is passed by name because the defaultClient parameter comes before it. As a
        // result, every request in this class goes through the "DefaultClient" client.
        return await _httpService.Get<List<GroupResponse>>(_endpoint.GetAll(), cancellationToken: cancellationToken);
    }

    public async Task<ApiResponseWrapper<GroupResponse>> Get(Guid groupId, CancellationToken cancellationToken)
    {
        return await _httpService.Get<GroupResponse>(_endpoint.Get(groupId), cancellationToken: cancellationToken);
    }

    public async Task<ApiResponseWrapper<GroupResponse>> Add(AddGroupApiRequest apiRequest, CancellationToken cancellationToken)
    {
        return await _httpService.Post<AddGroupApiRequest, GroupResponse>(_endpoint.Add(), apiRequest, cancellationToken: cancellationToken);
    }

    public async Task<ApiResponseWrapper<GroupResponse>> Edit(Guid groupId, EditGroupApiRequest apiRequest, CancellationToken cancellationToken)
    {
        // The edit is sent as a PUT, with the group id in the URL and the request as the body.
        return await _httpService.Put<EditGroupApiRequest, GroupResponse>(_endpoint.Edit(groupId), apiRequest, cancellationToken: cancellationToken);
    }

    public async Task<ApiResponseWrapper> Delete(Guid groupId, CancellationToken cancellationToken)
    {
        // Uses the non-generic Delete, so the result has no payload.
        return await _httpService.Delete(_endpoint.Delete(groupId), cancellationToken: cancellationToken);
    }
}
