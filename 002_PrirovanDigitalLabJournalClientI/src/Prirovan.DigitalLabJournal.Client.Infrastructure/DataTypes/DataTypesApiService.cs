/*
 * Fetches every data type from the server. The injected endpoints object supplies the route, and
 * the shared API service sends the GET. The response wrapper is handed back untouched, with its
 * success flag, payload and error details, so the manager can decide how failures are shown.
 */
using Prirovan.DigitalLabJournal.Application.DataTypes;
using Prirovan.DigitalLabJournal.Client.Infrastructure.Abstractions.Api;
using Prirovan.DigitalLabJournal.CrossCutting;
using Prirovan.DigitalLabJournal.CrossCutting.Endpoints;

namespace Prirovan.DigitalLabJournal.Client.Infrastructure.DataTypes;

public sealed class DataTypesApiService : IDataTypesApiService
{
    private readonly IApiService _httpService;
    private readonly DataTypeEndpoints _endpoint;

    public DataTypesApiService(IApiService httpService, DataTypeEndpoints dataTypesEndpoint)
    {
        _httpService = httpService;
        _endpoint = dataTypesEndpoint;
    }

    public async Task<ApiResponseWrapper<List<DataTypeResponse>>> GetAll(CancellationToken cancellationToken)
    {
        var searchDataTypesEndpoint = _endpoint.GetAll();

        return await _httpService.Get<List<DataTypeResponse>>(searchDataTypesEndpoint, cancellationToken: cancellationToken);
    }
}
