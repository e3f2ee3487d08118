/*
 * Wraps the journal-version HTTP calls. Each method asks the injected VersionEndpoints for an
 * address built from the journal and version ids. It then hands that address to the injected
 * IApiService with the matching verb and returns the wrapper unchanged. Reads use Get, creation
 * uses Post with a request body, release and edit use Put (release without a body), and removal
 * uses Delete. No result is inspected here, so success and error handling fall to callers such as
 * JournalVersionsManager.
 */
using Prirovan.DigitalLabJournal.Application.JournalVersions;
using Prirovan.DigitalLabJournal.Application.JournalVersions.AddJournalVersion;
using Prirovan.DigitalLabJournal.Application.JournalVersions.EditJournalVersion;
using Prirovan.DigitalLabJournal.Client.Infrastructure.Abstractions.Api;
using Prirovan.DigitalLabJournal.CrossCutting;
using Prirovan.DigitalLabJournal.CrossCutting.Endpoints;

namespace Prirovan.DigitalLabJournal.Client.Infrastructure.JournalVersions
{
    public sealed class JournalVersionsApiService : IJournalVersionsApiService
    {
        /// <summary>
        /// Transport for every request; its wrappers expose IsSuccessStatusCode, Payload and
        /// ApiErrorResponse, which callers read to decide success.
        /// </summary>
        private readonly IApiService _httpService;
        /// <summary>
        /// Only source of request addresses; every method builds its address from it before calling
        /// the transport.
        /// </summary>
        private readonly VersionEndpoints _endpoint;

        public JournalVersionsApiService(IApiService httpService, VersionEndpoints endpoint)
        {
            _httpService = httpService;
            _endpoint = endpoint;
        }

        public async Task<ApiResponseWrapper<List<JournalVersionResponse>>> GetAll(Guid journalId, CancellationToken cancellationToken)
        {
            var requestEndpoint = _endpoint.GetAll(journalId);
            return await _httpService.Get<List<JournalVersionResponse>>(requestEndpoint, cancellationToken: cancellationToken);
        }

        public async Task<ApiResponseWrapper<JournalVersionResponse>> Get(Guid journalId, Guid versionId, CancellationToken cancellationToken)
        {
            var requestEndpoint = _endpoint.Get(journalId, versionId);
            return await _httpService.Get<JournalVersionResponse>(requestEndpoint, cancellationToken: cancellationToken);
        }

        public async Task<ApiResponseWrapper<JournalVersionResponse>> GetLatestActiveVersion(Guid journalId, CancellationToken cancellationToken)
        {
            var requestEndpoint = _endpoint.GetLatestActiveVersion(journalId);
            return await _httpService.Get<JournalVersionResponse>(requestEndpoint, cancellationToken: cancellationToken);
        }

        /// <summary>
        /// Returns the AddJournalVersionApiRequest the server supplies for this journal rather than
        /// constructing one locally; callers can fill it in and pass it to Add.
        /// </summary>
        public async Task<ApiResponseWrapper<AddJournalVersionApiRequest>> GetPreparedAddJournalVersionRequest(Guid journalId, CancellationToken cancellationToken)
        {
            var requestEndpoint = _endpoint.GetPreparedAddJournalVersionRequest(journalId);
            return await _httpService.Get<AddJournalVersionApiRequest>(requestEndpoint, cancellationToken: cancellationToken);
        }

        public async Task<ApiResponseWrapper<JournalVersionResponse>> Add(Guid journalId, AddJournalVersionApiRequest addVersionRequest, CancellationToken cancellationToken)
        {
            var requestEndpoint = _endpoint.Add(journalId);
            return await _httpService.Post<AddJournalVersionApiRequest, JournalVersionResponse>(requestEndpoint, addVersionRequest, cancellationToken: cancellationToken);
        }

        /// <summary>
        /// Put with no request body; only the two ids in the address identify the version to
        /// release.
        /// </summary>
        public async Task<ApiResponseWrapper<JournalVersionResponse>> Release(Guid journalId, Guid versionId, CancellationToken cancellationToken)
        {
            var requestEndpoint = _endpoint.ReleaseVersion(journalId, versionId);
            return await _httpService.Put<JournalVersionResponse>(requestEndpoint, cancellationToken: cancellationToken);
        }

        public async Task<ApiResponseWrapper<JournalVersionResponse>> Edit(Guid journalId, Guid versionId, EditJournalVersionApiRequest editVersionRequest, CancellationToken cancellationToken)
        {
            var requestEndpoint = _endpoint.EditVersion(journalId, versionId);
            return await _httpService.Put<EditJournalVersionApiRequest, JournalVersionResponse>(requestEndpoint, editVersionRequest, cancellationToken: cancellationToken);
        }

        /// <summary>
        /// Uses the non-generic wrapper because no payload is read back, so callers can only check
        /// status and error.
        /// </summary>
        public async Task<ApiResponseWrapper> Delete(Guid journalId, Guid versionId, CancellationToken cancellationToken)
        {
            var requestEndpoint = _endpoint.DeleteVersion(journalId, versionId);
            return await _httpService.Delete(requestEndpoint, cancellationToken: cancellationToken);
        }
    }
}
