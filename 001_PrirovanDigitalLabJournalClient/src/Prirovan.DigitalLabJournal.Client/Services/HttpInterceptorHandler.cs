/*
 * A message handler that attaches the stored access token as a Bearer header when one exists. On a
 * 401 it asks the refresh service for a new token and sends the same request once more.
 */
using System.Net;
using System.Net.Http.Headers;
using Prirovan.DigitalLabJournal.Client.Contracts.Providers;
using Prirovan.DigitalLabJournal.Client.Contracts.Services;
using Prirovan.DigitalLabJournal.CrossCutting.Endpoints;

namespace Prirovan.DigitalLabJournal.Client.Services;

public sealed class HttpInterceptorHandler : DelegatingHandler
{
    private readonly IAccessTokenProvider _accessTokenProvider;
    private readonly IRefreshTokenService _refreshTokenService;
    private readonly AccountEndpoints _accountEndpoints;

    public HttpInterceptorHandler(IAccessTokenProvider accessTokenProvider, IRefreshTokenService refreshTokenService,
        AccountEndpoints accountEndpoints)
    {
        _accessTokenProvider = accessTokenProvider;
        _refreshTokenService = refreshTokenService;
        _accountEndpoints = accountEndpoints;
    }

    protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
    {
        var accessToken = await _accessTokenProvider.GetAccessToken();
        SetBearer(request, accessToken);

        var response = await base.SendAsync(request, cancellationToken);

        // The response is returned as it is in three cases: it is not a 401, no token was sent, or
        // the request is the refresh call itself. The last case keeps a rejected refresh from
        // starting another refresh.
        if (response.StatusCode != HttpStatusCode.Unauthorized || string.IsNullOrEmpty(accessToken) || IsRefreshRequest(request))
            return response;

        var refreshedToken = await _refreshTokenService.TryRefreshToken(accessToken);
        // When no new token comes back, the original 401 response goes to the caller.
        if (string.IsNullOrEmpty(refreshedToken))
            return response;

        // The first response is disposed before the retry. The same request object is reused with
        // only its Authorization header replaced, and a second 401 is returned without another
        // refresh.
        response.Dispose();
        SetBearer(request, refreshedToken);
        return await base.SendAsync(request, cancellationToken);
    }

    private bool IsRefreshRequest(HttpRequestMessage request) =>
        request.RequestUri?.AbsolutePath.EndsWith(_accountEndpoints.RefreshToken(), StringComparison.OrdinalIgnoreCase) == true;

    private static void SetBearer(HttpRequestMessage request, string? accessToken) =>
        request.Headers.Authorization = string.IsNullOrEmpty(accessToken) ? null : new AuthenticationHeaderValue("Bearer", accessToken);
}
