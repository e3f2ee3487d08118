/*
 * Contract for journal rows. Every row is addressed under both a journal id and a version id. Rows
 * can be listed, optionally only those created after a given time, fetched by id, added and
 * edited. Editing returns an EditedJournalRowResponse rather than a plain row response.
 */
using Prirovan.DigitalLabJournal.Application.JournalRows;
using Prirovan.DigitalLabJournal.Application.JournalRows.AddJournalRow;
using Prirovan.DigitalLabJournal.Application.JournalRows.EditJournalRow;
using Prirovan.DigitalLabJournal.CrossCutting;

namespace Prirovan.DigitalLabJournal.Client.Infrastructure.Abstractions.Api;

public interface IJournalRowsApiService
{
    Task<ApiResponseWrapper<List<JournalRowResponse>>> GetAll(Guid journalId, Guid versionId, DateTimeOffset? createdAfter, CancellationToken cancellationToken);
    Task<ApiResponseWrapper<JournalRowResponse>> Get(Guid journalId, Guid versionId, Guid rowId, CancellationToken cancellationToken);
    /// <summary>
    /// The payload type is nullable, so even a successful call may carry no row.
    /// </summary>
    Task<ApiResponseWrapper<JournalRowResponse?>> GetLastInsertedRow(Guid journalId, Guid versionId, CancellationToken cancellationToken);
    Task<ApiResponseWrapper<JournalRowResponse>> Add(Guid journalId, Guid versionId, AddJournalRowApiRequest apiRequest, CancellationToken cancellationToken);
    Task<ApiResponseWrapper<EditedJournalRowResponse>> Edit(Guid journalId, Guid versionId, Guid rowId, EditJournalRowApiRequest apiRequest, CancellationToken cancellationToken);
}
