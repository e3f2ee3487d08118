/*
 * Checks whether the API is up. It creates the named HttpClient from the factory and sends a GET
 * to the health endpoint; any success status code counts as healthy. Client and response are
 * disposed after each check.
 */
using Prirovan.DigitalLabJournal.Client.Infrastructure.Abstractions.Api;
using Prirovan.DigitalLabJournal.CrossCutting.Endpoints;

namespace Prirovan.DigitalLabJournal.Client.Infrastructure.HealthCheck;

public sealed class ApiHealthCheckService : IApiHealthCheckService
{
    private readonly IHttpClientFactory _httpClientFactory;
    private readonly HealthEndpoints _endpoint;

    public ApiHealthCheckService(IHttpClientFactory httpClientFactory, HealthEndpoints endpoint)
    {
        _httpClientFactory = httpClientFactory;
        _endpoint = endpoint;
    }

    public async Task<bool> IsHealthy(string clientName)
    {
        try
        {
            using HttpClient httpClient = _httpClientFactory.CreateClient(clientName);
            using HttpResponseMessage response = await httpClient.GetAsync(_endpoint.Get());
            return response.IsSuccessStatusCode;
        }
        catch (HttpRequestException)
        {
            return false;
        }
    }
}
