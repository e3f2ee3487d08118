/*
 * Contract for journals: list with optional filters on a set of statuses, a group name and a
 * department name, fetch by id, add, and delete. Status changes go through UpdateStatus with their
 * own request type instead of a general edit call.
 */
using Prirovan.DigitalLabJournal.Application.Journals;
using Prirovan.DigitalLabJournal.CrossCutting;
using Prirovan.DigitalLabJournal.CrossCutting.Enums;

namespace Prirovan.DigitalLabJournal.Client.Infrastructure.Abstractions.Api;

public interface IJournalsApiService
{
    Task<ApiResponseWrapper<List<JournalResponse>>> GetAll(IEnumerable<JournalStatus>? statuses, string? groupName, string? departmentName, CancellationToken cancellationToken);
    Task<ApiResponseWrapper<JournalResponse>> Get(Guid id, CancellationToken cancellationToken);
    Task<ApiResponseWrapper<JournalResponse>> Add(AddJournalApiRequest apiRequest, CancellationToken cancellationToken);
    Task<ApiResponseWrapper<JournalResponse>> UpdateStatus(Guid id, UpdateJournalStatusApiRequest journalStatusApiRequest, CancellationToken cancellationToken);
    Task<ApiResponseWrapper> Delete(Guid id, CancellationToken cancellationToken);
}
