/*
 * Fetches every changelog entry from the server. The injected endpoints object builds the route,
 * and the shared API service performs the GET.
 */
using Prirovan.DigitalLabJournal.Application.Changelogs;
using Prirovan.DigitalLabJournal.Client.Infrastructure.Abstractions.Api;
using Prirovan.DigitalLabJournal.CrossCutting;
using Prirovan.DigitalLabJournal.CrossCutting.Endpoints;

namespace Prirovan.DigitalLabJournal.Client.Infrastructure.Changelogs;

public sealed class ChangelogsApiService : IChangelogsApiService
{
    private readonly IApiService _httpService;
    private readonly ChangelogsEndpoints _endpoint;

    public ChangelogsApiService(IApiService httpService, ChangelogsEndpoints endpoint)
    {
        _httpService = httpService;
        _endpoint = endpoint;
    }

    public async Task<ApiResponseWrapper<List<ChangelogResponse>>> GetAllVersions(CancellationToken cancellationToken)
    {
        var changelogEndpoint = _endpoint.GetAll();

        // The response wrapper is returned as is, whether it succeeded or not, so the manager
        // decides how to report failures.
        return await _httpService.Get<List<ChangelogResponse>>(changelogEndpoint, cancellationToken: cancellationToken);

    }
}
