/*
 * Lists every data type from the journal repositories, maps each one to a response with
 * DataTypeMapper and wraps the list in an OK result. The list is materialized with ToList before
 * it is returned, so the repository is read once and not on each enumeration.
 */
using Prirovan.DigitalLabJournal.Application.Common.Models;
using Prirovan.DigitalLabJournal.Application.Database.Abstractions.Journals;

namespace Prirovan.DigitalLabJournal.Application.DataTypes;

internal sealed class DataTypeManager
{
    private readonly IJournalServiceLocator _serviceLocator;
    private readonly DataTypeMapper _mapper;

    public DataTypeManager(IJournalServiceLocator serviceLocator, DataTypeMapper mapper)
    {
        _serviceLocator = serviceLocator;
        _mapper = mapper;
    }

    public Result<IEnumerable<DataTypeResponse>> GetAll() =>
        Result<IEnumerable<DataTypeResponse>>.Response.Ok(_serviceLocator.DataTypeRepository.GetAll().Select(_mapper.Map).ToList());
}
