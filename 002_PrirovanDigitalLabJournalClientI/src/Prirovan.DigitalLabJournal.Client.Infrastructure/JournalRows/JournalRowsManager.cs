/*
 * Turns journal row API responses into plain results for callers. On success the method returns
 * the payload. On failure it passes the error response to the snackbar provider and returns an
 * empty list for GetAll and null for every other method. Unlike the groups and journals managers,
 * Add here takes no onError callback, and Edit has none either. The snackbar is therefore the only
 * signal of failure.
 */
using Prirovan.DigitalLabJournal.Application.JournalRows;
using Prirovan.DigitalLabJournal.Application.JournalRows.AddJournalRow;
using Prirovan.DigitalLabJournal.Application.JournalRows.EditJournalRow;
using Prirovan.DigitalLabJournal.Client.Infrastructure.Abstractions.Api;
using Prirovan.DigitalLabJournal.Client.Infrastructure.Provider;

namespace Prirovan.DigitalLabJournal.Client.Infrastructure.JournalRows;

public sealed class JournalRowsManager : IApiManager
{
    private readonly IJournalRowsApiService _journalRowsApi;
    /// <summary>
    /// Shows the API's error response to the user; every failed call in this class reports through
    /// it.
    /// </summary>
    private readonly SnackbarManagerApiExceptionProvider _snackBarProvider;

    public JournalRowsManager(IJournalRowsApiService journalRowsApi, SnackbarManagerApiExceptionProvider snackBarProvider)
    {
        _journalRowsApi = journalRowsApi;
        _snackBarProvider = snackBarProvider;
    }

    /// <summary>
    /// The return type is nullable, but a failure returns an empty list. Null can therefore only
    /// come from a successful response whose payload is null.
    /// </summary>
    public async Task<List<JournalRowResponse>?> GetAll(Guid journalId, Guid versionId, DateTimeOffset? createdAfter, CancellationToken cancellationToken)
    {
        var apiResponse = await _journalRowsApi.GetAll(journalId, versionId, createdAfter, cancellationToken);
        if (apiResponse.IsSuccessStatusCode)
        {
            return apiResponse.Payload;
        }

        _snackBarProvider.ShowError(apiResponse.ApiErrorResponse);
        // An empty list here looks the same as a version that simply has no matching rows.
        return new List<JournalRowResponse>();
    }

    public async Task<JournalRowResponse?> Get(Guid journalId, Guid versionId, Guid rowId, CancellationToken cancellationToken)
    {
        var apiResponse = await _journalRowsApi.Get(journalId, versionId, rowId, cancellationToken);
        if (apiResponse.IsSuccessStatusCode)
        {
            return apiResponse.Payload;
        }

        _snackBarProvider.ShowError(apiResponse.ApiErrorResponse);
        return null;
    }

    public async Task<JournalRowResponse?> GetLastInsertedRow(Guid journalId, Guid versionId, CancellationToken cancellationToken)
    {
        var apiResponse = await _journalRowsApi.GetLastInsertedRow(journalId, versionId, cancellationToken);
        if (apiResponse.IsSuccessStatusCode)
        {
            // A null result is ambiguous. It follows both a failure and a successful call whose
            // payload is null. Only the snackbar shown on failure separates the two cases.
            return apiResponse.Payload;
        }

        _snackBarProvider.ShowError(apiResponse.ApiErrorResponse);
        return null;
    }

    public async Task<JournalRowResponse?> Add(Guid journalId, Guid versionId, AddJournalRowApiRequest apiRequest, CancellationToken cancellationToken)
    {
        var apiResponse = await _journalRowsApi.Add(journalId, versionId, apiRequest, cancellationToken);
        if (apiResponse.IsSuccessStatusCode)
        {
            return apiResponse.Payload;
        }

        _snackBarProvider.ShowError(apiResponse.ApiErrorResponse);
        // A failed add returns null after the error is shown; callers get no error details back.
        return null;
    }

    public async Task<EditedJournalRowResponse?> Edit(Guid journalId, Guid versionId, Guid rowId, EditJournalRowApiRequest apiRequest, CancellationToken cancellationToken)
    {
        var apiResponse = await _journalRowsApi.Edit(journalId, versionId, rowId, apiRequest, cancellationToken);
        if (apiResponse.IsSuccessStatusCode)
        {
            // Returns the edited-row response type as received from the API.
            return apiResponse.Payload;
        }

        _snackBarProvider.ShowError(apiResponse.ApiErrorResponse);
        return null;
    }
}
