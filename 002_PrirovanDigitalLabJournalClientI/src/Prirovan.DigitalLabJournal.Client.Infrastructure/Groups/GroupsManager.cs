/*
 * Wraps the groups API for UI callers and turns each ApiResponseWrapper into a plain result. On
 * success the caller gets the payload. On failure it gets an empty list, null or false, and the
 * API's error response is passed to SnackbarManagerApiExceptionProvider.ShowError. Add and Edit
 * also take an optional onError callback that receives the same error response.
 */
using Prirovan.DigitalLabJournal.Application.Groups;
using Prirovan.DigitalLabJournal.Application.Groups.AddGroups;
using Prirovan.DigitalLabJournal.Application.Groups.EditGroup;
using Prirovan.DigitalLabJournal.Client.Infrastructure.Abstractions.Api;
using Prirovan.DigitalLabJournal.Client.Infrastructure.Provider;
using Prirovan.DigitalLabJournal.CrossCutting;

namespace Prirovan.DigitalLabJournal.Client.Infrastructure.Groups;

public sealed class GroupsManager : IApiManager
{
    private readonly IGroupsApiService _groupsApi;
    /// <summary>
    /// Shows API error responses to the user; every failed call in this class reports through it.
    /// </summary>
    private readonly SnackbarManagerApiExceptionProvider _snackBarProvider;

    public GroupsManager(IGroupsApiService groupsApi, SnackbarManagerApiExceptionProvider snackBarProvider)
    {
        _groupsApi = groupsApi;
        _snackBarProvider = snackBarProvider;
    }

    public async Task<List<GroupResponse>> GetAll(CancellationToken cancellationToken)
    {
        var apiResponse = await _groupsApi.GetAll(cancellationToken);
        if (apiResponse.IsSuccessStatusCode)
        {
            // On success the payload is returned as received, with no further checks.
            return apiResponse.Payload;
        }

        _snackBarProvider.ShowError(apiResponse.ApiErrorResponse);
        // A failed list call returns an empty list rather than null, so callers can iterate
        // without a null check. From the result alone, though, they cannot tell a failure from
        // having no groups.
        return new List<GroupResponse>();
    }

    public async Task<GroupResponse?> Get(Guid groupId, CancellationToken cancellationToken)
    {
        var apiResponse = await _groupsApi.Get(groupId, cancellationToken);
        if (apiResponse.IsSuccessStatusCode)
        {
            return apiResponse.Payload;
        }

        _snackBarProvider.ShowError(apiResponse.ApiErrorResponse);
        return null;
    }

    public async Task<GroupResponse?> Add(AddGroupApiRequest apiRequest, Action<ApiErrorResponse>? onError, CancellationToken cancellationToken)
    {
        var apiResponse = await _groupsApi.Add(apiRequest, cancellationToken);
        if (apiResponse.IsSuccessStatusCode)
        {
            return apiResponse.Payload;
        }

        // The callback runs before the snackbar is shown; a null callback is skipped.
        onError?.Invoke(apiResponse.ApiErrorResponse);
        _snackBarProvider.ShowError(apiResponse.ApiErrorResponse);
        return null;
    }

    public async Task<GroupResponse?> Edit(Guid groupId, EditGroupApiRequest apiRequest, Action<ApiErrorResponse>? onError, CancellationToken cancellationToken)
    {
        var apiResponse = await _groupsApi.Edit(groupId, apiRequest, cancellationToken);
        if (apiResponse.IsSuccessStatusCode)
        {
            return apiResponse.Payload;
        }

        onError?.Invoke(apiResponse.ApiErrorResponse);
        _snackBarProvider.ShowError(apiResponse.ApiErrorResponse);
        return null;
    }

    /// <summary>
    /// Reports only true or false, since the non-generic wrapper carries no payload.
    /// </summary>
    public async Task<bool> Delete(Guid groupId, CancellationToken cancellationToken)
    {
        var apiResponse = await _groupsApi.Delete(groupId, cancellationToken);
        if (apiResponse.IsSuccessStatusCode)
        {
            return true;
        }

        _snackBarProvider.ShowError(apiResponse.ApiErrorResponse);
        return false;
    }
}
