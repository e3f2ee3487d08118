/*
 * Reads data types together with their expected value ranges, and tells whether a data type id
 * exists.
 */
using Microsoft.EntityFrameworkCore;
using Prirovan.DigitalLabJournal.Application.Database.Abstractions.Journals.Dbo;
using Prirovan.DigitalLabJournal.Application.Database.Abstractions.Journals.Repositories;
using Prirovan.DigitalLabJournal.Application.Temporary.Entities;
using Prirovan.DigitalLabJournal.CrossCutting.Enums;

namespace Prirovan.DigitalLabJournal.Server.Persistence.Repositories;

internal sealed class DataTypeRepository(ApplicationDbContext db) : IDataTypeRepository
{
    /// <summary>
    /// Sorted by the enum order of PrimitiveDataType, then by name within each primitive type.
    /// </summary>
    public IReadOnlyList<IDataTypeDbObject> GetAll() =>
        db.Set<DataType>().Include(d => d.ExpectedValueRange).OrderBy(d => d.PrimitiveDataType).ThenBy(d => d.Name).ToList();

    /// <summary>
    /// Null when no system type of primitive String exists; with several, no ordering decides which
    /// one is returned.
    /// </summary>
    public IDataTypeDbObject? GetStringDataType() =>
        db.Set<DataType>().Include(d => d.ExpectedValueRange)
            .FirstOrDefault(d => d.IsSystemType && d.PrimitiveDataType == PrimitiveDataType.String);

    public bool CheckDataTypeExist(Guid dataTypeId) => db.Set<DataType>().Any(d => d.Id == dataTypeId);
}
