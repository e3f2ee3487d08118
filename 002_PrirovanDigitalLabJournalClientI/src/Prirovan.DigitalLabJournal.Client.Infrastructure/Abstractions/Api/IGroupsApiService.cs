/*
 * Contract for group operations against the API: list all, fetch by id, add, edit by id and
 * delete. Every call takes a cancellation token and returns an ApiResponseWrapper. Delete returns
 * the non-generic wrapper, which carries no payload.
 */
using Prirovan.DigitalLabJournal.Application.Groups;
using Prirovan.DigitalLabJournal.Application.Groups.AddGroups;
using Prirovan.DigitalLabJournal.Application.Groups.EditGroup;
using Prirovan.DigitalLabJournal.CrossCutting;

namespace Prirovan.DigitalLabJournal.Client.Infrastructure.Abstractions.Api;

public interface IGroupsApiService
{
    Task<ApiResponseWrapper<List<GroupResponse>>> GetAll(CancellationToken cancellationToken);
    Task<ApiResponseWrapper<GroupResponse>> Get(Guid groupId, CancellationToken cancellationToken);
    Task<ApiResponseWrapper<GroupResponse>> Add(AddGroupApiRequest apiRequest, CancellationToken cancellationToken);
    Task<ApiResponseWrapper<GroupResponse>> Edit(Guid groupId, EditGroupApiRequest apiRequest, CancellationToken cancellationToken);
    Task<ApiResponseWrapper> Delete(Guid groupId, CancellationToken cancellationToken);
}
