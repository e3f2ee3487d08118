/*
 * Reads journals filtered by a status list with group and department names, by sets of ids, by
 * department, or one by id with a nullable result. It creates an instance for an optional id,
 * adds, locks, unlocks and deletes journals, and checks lock state, whether a name exists in a
 * department and whether a QM code exists.
 */
using Prirovan.DigitalLabJournal.Application.Database.Abstractions.Journals.Dbo;
using Prirovan.DigitalLabJournal.CrossCutting.Enums;

namespace Prirovan.DigitalLabJournal.Application.Database.Abstractions.Journals.Repositories;

public interface IJournalRepository
{
    IReadOnlyList<IJournalDbObject> GetAll(List<JournalStatus> statuses, string groupName, string departmentName);
    IReadOnlyList<IJournalDbObject> GetAll(IEnumerable<Guid> journalIds);
    IJournalDbObject? Get(Guid journalId);
    IReadOnlyList<IJournalDbObject> Get(List<Guid> journalIds);
    IReadOnlyList<IJournalDbObject> GetJournalsOfDepartment(Guid departmentId);
    IJournalDbObject GetInstance(Guid? journalId);
    IJournalDbObject AddJournal(IJournalDbObject journal);
    void Lock(IJournalDbObject journal);
    void Unlock(IJournalDbObject journal);
    void Delete(IJournalDbObject journal);
    bool CheckJournalIsLocked(Guid journalId);
    bool CheckJournalExist(Guid departmentId, string name);
    bool CheckQmCodeExist(string qmCode);
}
