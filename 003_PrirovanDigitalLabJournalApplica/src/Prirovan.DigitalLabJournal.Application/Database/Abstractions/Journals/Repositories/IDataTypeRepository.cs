/*
 * Reads all data types or the string data type, with a nullable result, and checks whether a data
 * type id exists.
 */
using Prirovan.DigitalLabJournal.Application.Database.Abstractions.Journals.Dbo;

namespace Prirovan.DigitalLabJournal.Application.Database.Abstractions.Journals.Repositories;

public interface IDataTypeRepository
{
    IReadOnlyList<IDataTypeDbObject> GetAll();
    IDataTypeDbObject? GetStringDataType();
    bool CheckDataTypeExist(Guid dataTypeId);
}
