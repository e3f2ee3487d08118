/*
 * Reads departments by id or by a set of ids, or all of them sorted by name.
 */
using Prirovan.DigitalLabJournal.Application.Database.Abstractions.Identities.Dbo;
using Prirovan.DigitalLabJournal.Application.Database.Abstractions.Identities.Repositories;

namespace Prirovan.DigitalLabJournal.Server.Persistence.Repositories;

internal sealed class DepartmentRepository(ApplicationDbContext db) : IDepartmentRepository
{
    public IReadOnlyList<IDepartmentDbObject> GetAll() => db.Departments.OrderBy(d => d.Name).ToList();

    public IReadOnlyList<IDepartmentDbObject> GetAll(IEnumerable<Guid> ids)
    {
        // Duplicate ids are dropped before the list goes into the query, and ids with no
        // department are simply missing from the result.
        var departmentIds = ids.Distinct().ToList();
        return db.Departments.Where(d => departmentIds.Contains(d.Id)).OrderBy(d => d.Name).ToList();
    }

    /// <summary>
    /// Find returns an already tracked department without querying.
    /// </summary>
    public IDepartmentDbObject? Get(Guid id) => db.Departments.Find(id);

    public bool CheckDepartmentExists(Guid id) => db.Departments.Any(d => d.Id == id);
}
