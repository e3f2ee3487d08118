/*
 * Reads, adds, edits and deletes groups and hands out new instances through GetInstance. Two name
 * checks are scoped to a department, one also taking a group id, and a third tests whether a group
 * id exists.
 */
using Prirovan.DigitalLabJournal.Application.Database.Abstractions.Journals.Dbo;

namespace Prirovan.DigitalLabJournal.Application.Database.Abstractions.Journals.Repositories;

public interface IGroupRepository
{
    IReadOnlyList<IGroupDbObject> GetAll();
    IGroupDbObject? Get(Guid groupId);
    IGroupDbObject GetInstance();
    IGroupDbObject Add(IGroupDbObject group);
    IGroupDbObject Edit(IGroupDbObject group);
    void Delete(IGroupDbObject group);
    bool CheckNameExist(Guid departmentId, string name);
    bool CheckNameExist(Guid groupId, Guid departmentId, string name);
    bool CheckGroupExistsInDatabase(Guid groupId);
}
