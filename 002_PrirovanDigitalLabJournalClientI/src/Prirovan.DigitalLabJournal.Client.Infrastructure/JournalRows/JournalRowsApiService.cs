/*
 * Implements the journal row contract by forwarding each call to the generic IApiService.
 * JournalRowEndpoints builds every URL from the journal id, the version id and, where needed, a
 * row id or a creation-time filter. Any request body is passed through, and the wrapper is
 * returned without inspection. Every request uses the default client, because only the
 * cancellation token is passed by name.
 */
using Prirovan.DigitalLabJournal.Application.JournalRows;
using Prirovan.DigitalLabJournal.Application.JournalRows.AddJournalRow;
using Prirovan.DigitalLabJournal.Application.JournalRows.EditJournalRow;
using Prirovan.DigitalLabJournal.Client.Infrastructure.Abstractions.Api;
using Prirovan.DigitalLabJournal.CrossCutting;
using Prirovan.DigitalLabJournal.CrossCutting.Endpoints;

namespace Prirovan.DigitalLabJournal.Client.Infrastructure.JournalRows;

public sealed class JournalRowsApiService : IJournalRowsApiService
{
    private readonly IApiService _httpService;
    /// <summary>
    /// Builds row URLs, which always include both the journal id and the version id.
    /// </summary>
    private readonly JournalRowEndpoints _endpoint;

    public JournalRowsApiService(IApiService httpService, JournalRowEndpoints endpoint)
    {
        _httpService = httpService;
        _endpoint = endpoint;
    }

    public async Task<ApiResponseWrapper<List<JournalRowResponse>>> GetAll(Guid journalId, Guid versionId, DateTimeOffset? createdAfter, CancellationToken cancellationToken)
    {
        // The createdAfter filter goes to the endpoint builder, which decides how a null filter
        // shows up in the URL.
        return await _httpService.Get<List<JournalRowResponse>>(_endpoint.GetAll(journalId, versionId, createdAfter), cancellationToken: cancellationToken);
    }

    public async Task<ApiResponseWrapper<JournalRowResponse>> Get(Guid journalId, Guid versionId, Guid rowId, CancellationToken cancellationToken)
    {
        return await _httpService.Get<JournalRowResponse>(_endpoint.Get(journalId, versionId, rowId), cancellationToken: cancellationToken);
    }

    public async Task<ApiResponseWrapper<JournalRowResponse?>> GetLastInsertedRow(Guid journalId, Guid versionId, CancellationToken cancellationToken)
    {
        // The nullable payload type lets a successful response carry no row.
        return await _httpService.Get<JournalRowResponse?>(_endpoint.GetLastInsertedRow(journalId, versionId), cancellationToken: cancellationToken);
    }

    public async Task<ApiResponseWrapper<JournalRowResponse>> Add(Guid journalId, Guid versionId, AddJournalRowApiRequest apiRequest, CancellationToken cancellationToken)
    {
        // The add is sent as a POST to a URL built from the journal and version ids, with the
        // request as the body.
        return await _httpService.Post<AddJournalRowApiRequest, JournalRowResponse>(_endpoint.Add(journalId, versionId), apiRequest, cancellationToken: cancellationToken);
    }

    public async Task<ApiResponseWrapper<EditedJournalRowResponse>> Edit(Guid journalId, Guid versionId, Guid rowId, EditJournalRowApiRequest apiRequest, CancellationToken cancellationToken)
    {
        // The edit is sent as a PUT and is read back as an EditedJournalRowResponse rather than a
        // plain row response.
        return await _httpService.Put<EditJournalRowApiRequest, EditedJournalRowResponse>(_endpoint.Edit(journalId, versionId, rowId), apiRequest, cancellationToken: cancellationToken);
    }
}
