/*
 * Contract for fetching every changelog entry from the API as a wrapped list.
 */
using Prirovan.DigitalLabJournal.Application.Changelogs;
using Prirovan.DigitalLabJournal.CrossCutting;

namespace Prirovan.DigitalLabJournal.Client.Infrastructure.Abstractions.Api;

public interface IChangelogsApiService
{
    Task<ApiResponseWrapper<List<ChangelogResponse>>> GetAllVersions(CancellationToken cancellationToken);
}
