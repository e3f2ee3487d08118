/*
 * Unwraps the data type API response for UI callers. A successful status returns the payload. Any
 * other status sends the server's error to the snackbar provider and returns a new empty list, so
 * callers always get a list back and never an error object.
 */
using Prirovan.DigitalLabJournal.Application.DataTypes;
using Prirovan.DigitalLabJournal.Client.Infrastructure.Abstractions.Api;
using Prirovan.DigitalLabJournal.Client.Infrastructure.Provider;

namespace Prirovan.DigitalLabJournal.Client.Infrastructure.DataTypes;

public sealed class DataTypesManager : IApiManager
{
    private readonly IDataTypesApiService _dataTypesApi;
    private readonly SnackbarManagerApiExceptionProvider _snackBarProvider;

    public DataTypesManager(IDataTypesApiService dataTypesApi, SnackbarManagerApiExceptionProvider snackBarProvider)
    {
        _dataTypesApi = dataTypesApi;
        _snackBarProvider = snackBarProvider;
    }

    public async Task<List<DataTypeResponse>> GetAll(CancellationToken cancellationToken)
    {
        var result = await _dataTypesApi.GetAll(cancellationToken);

        if (result.IsSuccessStatusCode)
        {
            return result.Payload;
        }

        _snackBarProvider.ShowError(result.ApiErrorResponse);

        return new List<DataTypeResponse>();
    }

}
