/*
 * Reads all departments, those matching a set of ids, or one by id with a nullable result, and
 * checks whether an id exists.
 */
using Prirovan.DigitalLabJournal.Application.Database.Abstractions.Identities.Dbo;

namespace Prirovan.DigitalLabJournal.Application.Database.Abstractions.Identities.Repositories;

public interface IDepartmentRepository
{
    IReadOnlyList<IDepartmentDbObject> GetAll();
    IReadOnlyList<IDepartmentDbObject> GetAll(IEnumerable<Guid> ids);
    IDepartmentDbObject? Get(Guid id);
    bool CheckDepartmentExists(Guid id);
}
