/*
 * Reads, adds, edits and deletes groups, each loaded with its group journals and department, and
 * checks group names within a department. Add and Edit sync the entity's group journals before
 * saving, then reload the group through Get.
 */
using Microsoft.EntityFrameworkCore;
using Prirovan.DigitalLabJournal.Application.Database.Abstractions.Journals.Dbo;
using Prirovan.DigitalLabJournal.Application.Database.Abstractions.Journals.Repositories;
using Prirovan.DigitalLabJournal.Application.Temporary.Entities;

namespace Prirovan.DigitalLabJournal.Server.Persistence.Repositories;

internal sealed class GroupRepository(ApplicationDbContext db) : IGroupRepository
{
    /// <summary>
    /// Every read goes through this query, so returned groups always have both navigations loaded.
    /// </summary>
    private IQueryable<Group> Groups => db.Set<Group>().Include(g => g.GroupJournals).Include(g => g.Department);

    public IReadOnlyList<IGroupDbObject> GetAll() => Groups.OrderBy(g => g.Name).ToList();

    public IGroupDbObject? Get(Guid groupId) => Groups.FirstOrDefault(g => g.Id == groupId);

    public IGroupDbObject GetInstance() => new Group { Id = Guid.NewGuid() };

    public IGroupDbObject Add(IGroupDbObject group)
    {
        // The cast only works for objects of the Group entity type, such as those from GetInstance
        // or Get; any other implementation throws InvalidCastException.
        var entity = (Group)group;
        entity.SyncGroupJournals();
        db.Add(entity);
        db.SaveChanges();
        return Get(entity.Id)!;
    }

    public IGroupDbObject Edit(IGroupDbObject group)
    {
        var entity = (Group)group;
        entity.SyncGroupJournals();
        // No Update call is made, so the saved changes are those on a group the context already
        // tracks.
        db.SaveChanges();
        return Get(entity.Id)!;
    }

    public void Delete(IGroupDbObject group)
    {
        db.Remove(group);
        db.SaveChanges();
    }

    public bool CheckNameExist(Guid departmentId, string name) => CheckNameExist(Guid.Empty, departmentId, name);

    /// <summary>
    /// The stored name is lowered but not trimmed, while the given name is trimmed and lowered, so
    /// " Alpha " matches "alpha" but not "alpha ". The group with groupId is skipped, so a group
    /// can keep its own name when it is renamed.
    /// </summary>
    public bool CheckNameExist(Guid groupId, Guid departmentId, string name) =>
        db.Set<Group>().Any(g => g.Id != groupId && g.DepartmentId == departmentId && g.Name.ToLower() == name.Trim().ToLower());

    public bool CheckGroupExistsInDatabase(Guid groupId) => db.Set<Group>().Any(g => g.Id == groupId);
}
