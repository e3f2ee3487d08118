/*
 * Turns the changelog API response into a plain list for callers. When the HTTP status shows
 * success, the payload is returned. Otherwise the server's error is shown through the snackbar
 * provider and an empty list comes back, so a failed request never reaches the caller as an
 * exception or error object.
 */
using Prirovan.DigitalLabJournal.Application.Changelogs;
using Prirovan.DigitalLabJournal.Client.Infrastructure.Abstractions.Api;
using Prirovan.DigitalLabJournal.Client.Infrastructure.Provider;

namespace Prirovan.DigitalLabJournal.Client.Infrastructure.Changelogs;

public sealed class ChangelogsManager : IApiManager
{
    private readonly IChangelogsApiService _apiService;
    private readonly SnackbarManagerApiExceptionProvider _snackBarProvider;

    public ChangelogsManager(IChangelogsApiService apiService, SnackbarManagerApiExceptionProvider snackBarProvider)
    {
        _apiService = apiService;
        _snackBarProvider = snackBarProvider;
    }

    public async Task<List<ChangelogResponse>> GetAllVersions(CancellationToken cancellationToken)
    {
        var changelogApiResponse = await _apiService.GetAllVersions(cancellationToken);

        if (changelogApiResponse.IsSuccessStatusCode)
        {
            return changelogApiResponse.Payload;
        }

        _snackBarProvider.ShowError(changelogApiResponse.ApiErrorResponse);

        // This is a new empty list, so callers can add to or iterate it after a failure without
        // checking for null.
        return Enumerable.Empty<ChangelogResponse>().ToList();
    }
}
