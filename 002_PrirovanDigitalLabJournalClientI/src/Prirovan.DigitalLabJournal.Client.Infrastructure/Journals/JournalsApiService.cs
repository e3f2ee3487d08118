/*
 * Thin HTTP wrapper for journals. Each method builds its address from the injected
 * JournalEndpoints and sends it through IApiService with the matching verb, returning the wrapper
 * without inspecting it. GetAll forwards optional filters to the endpoint builder. Add posts a new
 * journal, UpdateStatus puts a status change for one id, and Delete returns a payload-free
 * wrapper.
 */
using Prirovan.DigitalLabJournal.Application.Journals;
using Prirovan.DigitalLabJournal.Client.Infrastructure.Abstractions.Api;
using Prirovan.DigitalLabJournal.CrossCutting;
using Prirovan.DigitalLabJournal.CrossCutting.Endpoints;
using Prirovan.DigitalLabJournal.CrossCutting.Enums;

namespace Prirovan.DigitalLabJournal.Client.Infrastructure.Journals
{
    public sealed class JournalsApiService : IJournalsApiService
    {
        private readonly IApiService _httpService;
        private readonly JournalEndpoints _endpoint;

        public JournalsApiService(IApiService httpService, JournalEndpoints journalEndpoint)
        {
            _httpService = httpService;
            _endpoint = journalEndpoint;
        }

        /// <summary>
        /// All three filters are nullable and go to the endpoint builder untouched; that builder
        /// decides how null filters shape the address.
        /// </summary>
        public async Task<ApiResponseWrapper<List<JournalResponse>>> GetAll(IEnumerable<JournalStatus>? statuses, string? groupName, string? departmentName, CancellationToken cancellationToken)
        {
            var requestEndpoint = _endpoint.GetAll(statuses, groupName, departmentName);
            return await _httpService.Get<List<JournalResponse>>(requestEndpoint, cancellationToken: cancellationToken);
        }

        public async Task<ApiResponseWrapper<JournalResponse>> Get(Guid id, CancellationToken cancellationToken)
        {
            var requestEndpoint = _endpoint.Get(id);
            return await _httpService.Get<JournalResponse>(requestEndpoint, cancellationToken: cancellationToken);
        }

        public async Task<ApiResponseWrapper<JournalResponse>> Add(AddJournalApiRequest apiRequest, CancellationToken cancellationToken)
        {
            // The endpoint builder takes no id here, because the address does not depend on the
            // journal being created.
            var requestEndpoint = _endpoint.Add();
            return await _httpService.Post<AddJournalApiRequest, JournalResponse>(requestEndpoint, apiRequest, cancellationToken: cancellationToken);
        }

        public async Task<ApiResponseWrapper<JournalResponse>> UpdateStatus(Guid id, UpdateJournalStatusApiRequest journalStatusApiRequest, CancellationToken cancellationToken)
        {
            var requestEndpoint = _endpoint.UpdateStatus(id);
            return await _httpService.Put<UpdateJournalStatusApiRequest, JournalResponse>(requestEndpoint, journalStatusApiRequest, cancellationToken: cancellationToken);
        }

        public async Task<ApiResponseWrapper> Delete(Guid id, CancellationToken cancellationToken)
        {
            var requestEndpoint = _endpoint.Delete(id);
            return await _httpService.Delete(requestEndpoint, cancellationToken: cancellationToken);
        }
    }
}
