/*
 * Turns journal-version API wrappers into plain results for UI code. Each method calls
 * IJournalVersionsApiService and returns the payload when IsSuccessStatusCode is true. Otherwise
 * it shows the ApiErrorResponse through the snackbar provider and returns a fallback. The fallback
 * differs per method: GetAll returns an empty list, Delete returns false, and the rest return
 * null, so callers must treat null as failure. Add, Release and Edit also take an optional onError
 * callback that receives the error before the snackbar is shown.
 */
using Prirovan.DigitalLabJournal.Application.JournalVersions;
using Prirovan.DigitalLabJournal.Application.JournalVersions.AddJournalVersion;
using Prirovan.DigitalLabJournal.Application.JournalVersions.EditJournalVersion;
using Prirovan.DigitalLabJournal.Client.Infrastructure.Abstractions.Api;
using Prirovan.DigitalLabJournal.Client.Infrastructure.Provider;
using Prirovan.DigitalLabJournal.CrossCutting;

namespace Prirovan.DigitalLabJournal.Client.Infrastructure.JournalVersions
{
    public sealed class JournalVersionsManager : IApiManager
    {
        private readonly IJournalVersionsApiService _journalVersionsApi;
        /// <summary>
        /// Shared error display; every failure branch in this class passes the wrapper's
        /// ApiErrorResponse to it.
        /// </summary>
        private readonly SnackbarManagerApiExceptionProvider _snackBarProvider;

        public JournalVersionsManager(IJournalVersionsApiService journalVersionsApi, SnackbarManagerApiExceptionProvider snackBarProvider)
        {
            _journalVersionsApi = journalVersionsApi;
            _snackBarProvider = snackBarProvider;
        }

        /// <summary>
        /// On failure this returns a new empty list instead of null, so a caller can iterate the
        /// result on the error path without a null check.
        /// </summary>
        public async Task<List<JournalVersionResponse>?> GetAll(Guid journalId, CancellationToken cancellationToken)
        {
            var apiResponse = await _journalVersionsApi.GetAll(journalId, cancellationToken);

            if (apiResponse.IsSuccessStatusCode)
                return apiResponse.Payload;

            _snackBarProvider.ShowError(apiResponse.ApiErrorResponse);
            return new List<JournalVersionResponse>();
        }

        public async Task<JournalVersionResponse?> Get(Guid journalId, Guid journalVersionId, CancellationToken cancellationToken)
        {
            var apiResponse = await _journalVersionsApi.Get(journalId, journalVersionId, cancellationToken);

            if (apiResponse.IsSuccessStatusCode)
                return apiResponse.Payload;

            _snackBarProvider.ShowError(apiResponse.ApiErrorResponse);
            return null;
        }

        public async Task<JournalVersionResponse?> GetLatestActiveVersion(Guid journalId, CancellationToken cancellationToken)
        {
            var apiResponse = await _journalVersionsApi.GetLatestActiveVersion(journalId, cancellationToken);

            if (apiResponse.IsSuccessStatusCode)
                return apiResponse.Payload;

            _snackBarProvider.ShowError(apiResponse.ApiErrorResponse);
            return null;
        }

        public async Task<AddJournalVersionApiRequest?> GetPreparedAddJournalVersionRequest(Guid journalId, CancellationToken cancellationToken)
        {
            var apiResponse = await _journalVersionsApi.GetPreparedAddJournalVersionRequest(journalId, cancellationToken);

            if (apiResponse.IsSuccessStatusCode)
                return apiResponse.Payload;

            _snackBarProvider.ShowError(apiResponse.ApiErrorResponse);
            return null;
        }

        /// <summary>
        /// onError runs first and the snackbar message still follows, so a callback cannot suppress
        /// the generic message; passing null skips only the callback.
        /// </summary>
        public async Task<JournalVersionResponse?> Add(Guid journalId, AddJournalVersionApiRequest addVersionRequest, Action<ApiErrorResponse>? onError, CancellationToken cancellationToken)
        {
            var apiResponse = await _journalVersionsApi.Add(journalId, addVersionRequest, cancellationToken);

            if (apiResponse.IsSuccessStatusCode)
                return apiResponse.Payload;

            onError?.Invoke(apiResponse.ApiErrorResponse);

            _snackBarProvider.ShowError(apiResponse.ApiErrorResponse);

            return null;
        }

        /// <summary>
        /// Same error path as Add: callback, then snackbar, then null.
        /// </summary>
        public async Task<JournalVersionResponse?> Release(Guid journalId, Guid versionId, Action<ApiErrorResponse>? onError, CancellationToken cancellationToken)
        {
            var apiResponse = await _journalVersionsApi.Release(journalId, versionId, cancellationToken);

            if (apiResponse.IsSuccessStatusCode)
                return apiResponse.Payload;

            onError?.Invoke(apiResponse.ApiErrorResponse);

            _snackBarProvider.ShowError(apiResponse.ApiErrorResponse);

            return null;
        }

        /// <summary>
        /// Follows the Add pattern; a null return means the edit was not accepted and onError has
        /// already received the details.
        /// </summary>
        public async Task<JournalVersionResponse?> Edit(Guid journalId, Guid versionId, EditJournalVersionApiRequest editVersionRequest, Action<ApiErrorResponse>? onError, CancellationToken cancellationToken)
        {
            var apiResponse = await _journalVersionsApi.Edit(journalId, versionId, editVersionRequest, cancellationToken);

            if (apiResponse.IsSuccessStatusCode)
                return apiResponse.Payload;

            onError?.Invoke(apiResponse.ApiErrorResponse);

            _snackBarProvider.ShowError(apiResponse.ApiErrorResponse);

            return null;
        }

        /// <summary>
        /// Reports success only as a bool because the delete wrapper carries no payload; the error
        /// is shown before false is returned.
        /// </summary>
        public async Task<bool> Delete(Guid journalId, Guid versionId, CancellationToken cancellationToken)
        {
            var apiResponse = await _journalVersionsApi.Delete(journalId, versionId, cancellationToken);

            if (apiResponse.IsSuccessStatusCode)
                return true;

            _snackBarProvider.ShowError(apiResponse.ApiErrorResponse);

            return false;
        }
    }
}
