/*
 * Filters, reads, adds, deletes and checks journals; a journal counts as locked when LockedOn is
 * set. Lock and Unlock only save, so they write whatever changes the caller made to a tracked
 * journal, such as LockedOn.
 */
using Prirovan.DigitalLabJournal.Application.Database.Abstractions.Journals.Dbo;
using Prirovan.DigitalLabJournal.Application.Database.Abstractions.Journals.Repositories;
using Prirovan.DigitalLabJournal.Application.Temporary.Entities;
using Prirovan.DigitalLabJournal.CrossCutting.Enums;

namespace Prirovan.DigitalLabJournal.Server.Persistence.Repositories;

internal sealed class JournalRepository(ApplicationDbContext db) : IJournalRepository
{
    public IReadOnlyList<IJournalDbObject> GetAll(List<JournalStatus> statuses, string groupName, string departmentName)
    {
        // If neither status is in the list, no journal passes the filter; if both are, every
        // journal passes.
        var withUnlocked = statuses.Contains(JournalStatus.Unlocked);
        var withLocked = statuses.Contains(JournalStatus.Locked);
        var journals = db.Set<Journal>().Where(j => (withUnlocked && j.LockedOn == null) || (withLocked && j.LockedOn != null));

        if (!string.IsNullOrWhiteSpace(groupName))
        {
            // A journal passes when any group with exactly this name lists it among its group
            // journals; a blank name applies no filter.
            journals = journals.Where(j => db.Set<Group>().Any(g => g.Name == groupName && g.GroupJournals.Any(gj => gj.JournalId == j.Id)));
        }

        if (!string.IsNullOrWhiteSpace(departmentName))
        {
            // The department name is compared with ==, without the trimming and lowering that the
            // Check methods use.
            journals = journals.Where(j => db.Departments.Any(d => d.Id == j.DepartmentId && d.Name == departmentName));
        }

        return journals.OrderBy(j => j.Name).ToList();
    }

    /// <summary>
    /// Unknown ids are left out, and the result is ordered by name, not by the order of the ids.
    /// </summary>
    public IReadOnlyList<IJournalDbObject> GetAll(IEnumerable<Guid> journalIds) => Get(journalIds.ToList());

    public IJournalDbObject? Get(Guid journalId) => db.Set<Journal>().Find(journalId);

    public IReadOnlyList<IJournalDbObject> Get(List<Guid> journalIds) =>
        db.Set<Journal>().Where(j => journalIds.Contains(j.Id)).OrderBy(j => j.Name).ToList();

    public IReadOnlyList<IJournalDbObject> GetJournalsOfDepartment(Guid departmentId) =>
        db.Set<Journal>().Where(j => j.DepartmentId == departmentId).OrderBy(j => j.Name).ToList();

    /// <summary>
    /// A given id is kept, so the caller can choose the journal's id before adding it.
    /// </summary>
    public IJournalDbObject GetInstance(Guid? journalId) => new Journal { Id = journalId ?? Guid.NewGuid() };

    public IJournalDbObject AddJournal(IJournalDbObject journal)
    {
        db.Add(journal);
        db.SaveChanges();
        return journal;
    }

    public void Lock(IJournalDbObject journal) => db.SaveChanges();

    public void Unlock(IJournalDbObject journal) => db.SaveChanges();

    public void Delete(IJournalDbObject journal)
    {
        db.Remove(journal);
        db.SaveChanges();
    }

    public bool CheckJournalIsLocked(Guid journalId) => db.Set<Journal>().Any(j => j.Id == journalId && j.LockedOn != null);

    /// <summary>
    /// Compared ignoring case after the given name is trimmed, and a null name is treated as empty.
    /// </summary>
    public bool CheckJournalExist(Guid departmentId, string name) =>
        db.Set<Journal>().Any(j => j.DepartmentId == departmentId && j.Name.ToLower() == (name ?? string.Empty).Trim().ToLower());

    /// <summary>
    /// QM codes are checked across all journals, whatever their department.
    /// </summary>
    public bool CheckQmCodeExist(string qmCode) => db.Set<Journal>().Any(j => j.QMCode.ToLower() == (qmCode ?? string.Empty).Trim().ToLower());
}
