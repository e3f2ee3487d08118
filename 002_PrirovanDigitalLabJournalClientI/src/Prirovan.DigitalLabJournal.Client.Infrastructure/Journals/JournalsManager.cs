/*
 * Adapts the journals API for callers that want plain results. Each method awaits
 * IJournalsApiService and returns the payload when the status code is successful. Otherwise it
 * shows the API error through SnackbarManagerApiExceptionProvider and returns an empty list, null
 * or false. Only Add accepts an onError callback; UpdateStatus and the other calls report failures
 * through the snackbar alone.
 */
using Prirovan.DigitalLabJournal.Application.Journals;
using Prirovan.DigitalLabJournal.Client.Infrastructure.Abstractions.Api;
using Prirovan.DigitalLabJournal.Client.Infrastructure.Provider;
using Prirovan.DigitalLabJournal.CrossCutting;
using Prirovan.DigitalLabJournal.CrossCutting.Enums;

namespace Prirovan.DigitalLabJournal.Client.Infrastructure.Journals;

public sealed class JournalsManager : IApiManager
{
    private readonly IJournalsApiService _journalsApi;
    private readonly SnackbarManagerApiExceptionProvider _snackBarProvider;

    public JournalsManager(IJournalsApiService journalsApi, SnackbarManagerApiExceptionProvider snackBarProvider)
    {
        _journalsApi = journalsApi;
        _snackBarProvider = snackBarProvider;
    }

    /// <summary>
    /// The List of statuses is passed on as the IEnumerable filter the API service expects; the
    /// group and department names may be null.
    /// </summary>
    public async Task<List<JournalResponse>> GetAll(List<JournalStatus> statuses, string? groupName, string? departmentName, CancellationToken cancellationToken)
    {
        var apiResponse = await _journalsApi.GetAll(statuses, groupName, departmentName, cancellationToken);
        if (apiResponse.IsSuccessStatusCode)
        {
            return apiResponse.Payload;
        }

        _snackBarProvider.ShowError(apiResponse.ApiErrorResponse);
        // A failure gives an empty list, which looks the same as a successful search with no
        // matches.
        return new List<JournalResponse>();
    }

    public async Task<JournalResponse?> Get(Guid id, CancellationToken cancellationToken)
    {
        var apiResponse = await _journalsApi.Get(id, cancellationToken);
        if (apiResponse.IsSuccessStatusCode)
        {
            return apiResponse.Payload;
        }

        _snackBarProvider.ShowError(apiResponse.ApiErrorResponse);
        return null;
    }

    public async Task<JournalResponse?> Add(AddJournalApiRequest apiRequest, Action<ApiErrorResponse>? onError, CancellationToken cancellationToken)
    {
        var apiResponse = await _journalsApi.Add(apiRequest, cancellationToken);
        if (apiResponse.IsSuccessStatusCode)
        {
            return apiResponse.Payload;
        }

        // The callback receives the error response before the snackbar shows it; a null callback
        // is skipped.
        onError?.Invoke(apiResponse.ApiErrorResponse);
        _snackBarProvider.ShowError(apiResponse.ApiErrorResponse);
        return null;
    }

    /// <summary>
    /// On failure the error is only shown, and the caller gets null.
    /// </summary>
    public async Task<JournalResponse?> UpdateStatus(Guid id, UpdateJournalStatusApiRequest apiRequest, CancellationToken cancellationToken)
    {
        var apiResponse = await _journalsApi.UpdateStatus(id, apiRequest, cancellationToken);
        if (apiResponse.IsSuccessStatusCode)
        {
            return apiResponse.Payload;
        }

        _snackBarProvider.ShowError(apiResponse.ApiErrorResponse);
        return null;
    }

    /// <summary>
    /// Returns true on success, since the non-generic Delete response carries no payload.
    /// </summary>
    public async Task<bool> Delete(Guid id, CancellationToken cancellationToken)
    {
        var apiResponse = await _journalsApi.Delete(id, cancellationToken);
        if (apiResponse.IsSuccessStatusCode)
        {
            return true;
        }

        _snackBarProvider.ShowError(apiResponse.ApiErrorResponse);
        return false;
    }
}
