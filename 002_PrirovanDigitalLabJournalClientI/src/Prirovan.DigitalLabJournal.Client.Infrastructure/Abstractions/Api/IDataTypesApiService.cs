/*
 * Contract for fetching all data types from the API as a wrapped list.
 */
using Prirovan.DigitalLabJournal.Application.DataTypes;
using Prirovan.DigitalLabJournal.CrossCutting;

namespace Prirovan.DigitalLabJournal.Client.Infrastructure.Abstractions.Api;

public interface IDataTypesApiService
{
    Task<ApiResponseWrapper<List<DataTypeResponse>>> GetAll(CancellationToken cancellationToken);
}
