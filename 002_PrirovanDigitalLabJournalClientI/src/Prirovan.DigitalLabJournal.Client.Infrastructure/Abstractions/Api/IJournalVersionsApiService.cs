/*
 * Contract for the versions of a journal, with every call scoped by the journal id. Besides list,
 * fetch, add, edit and delete, it can fetch the latest active version and release a version by id.
 * It can also fetch a prepared AddJournalVersionApiRequest, which is the same type that Add takes
 * as its body.
 */
using Prirovan.DigitalLabJournal.Application.JournalVersions;
using Prirovan.DigitalLabJournal.Application.JournalVersions.AddJournalVersion;
using Prirovan.DigitalLabJournal.Application.JournalVersions.EditJournalVersion;
using Prirovan.DigitalLabJournal.CrossCutting;

namespace Prirovan.DigitalLabJournal.Client.Infrastructure.Abstractions.Api;

public interface IJournalVersionsApiService
{
    Task<ApiResponseWrapper<List<JournalVersionResponse>>> GetAll(Guid journalId, CancellationToken cancellationToken);
    Task<ApiResponseWrapper<JournalVersionResponse>> Get(Guid journalId, Guid versionId, CancellationToken cancellationToken);
    Task<ApiResponseWrapper<JournalVersionResponse>> GetLatestActiveVersion(Guid journalId, CancellationToken cancellationToken);
    Task<ApiResponseWrapper<AddJournalVersionApiRequest>> GetPreparedAddJournalVersionRequest(Guid journalId, CancellationToken cancellationToken);
    Task<ApiResponseWrapper<JournalVersionResponse>> Add(Guid journalId, AddJournalVersionApiRequest addVersionRequest, CancellationToken cancellationToken);
    /// <summary>
    /// Release takes only the two ids and no body, and returns the resulting version.
    /// </summary>
    Task<ApiResponseWrapper<JournalVersionResponse>> Release(Guid journalId, Guid versionId, CancellationToken cancellationToken);
    Task<ApiResponseWrapper<JournalVersionResponse>> Edit(Guid journalId, Guid versionId, EditJournalVersionApiRequest editVersionRequest, CancellationToken cancellationToken);
    Task<ApiResponseWrapper> Delete(Guid journalId, Guid versionId, CancellationToken cancellationToken);
}
