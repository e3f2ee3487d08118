/*
 * Stored journal with name, QM code and department, plus the lock time and locking user's id;
 * IsLocked is read-only.
 */
namespace Prirovan.DigitalLabJournal.Application.Database.Abstractions.Journals.Dbo;

public interface IJournalDbObject
{
    Guid? Id { get; }
    string Name { get; set; }
    string QMCode { get; set; }
    Guid DepartmentId { get; set; }
    DateTimeOffset? LockedOn { get; set; }
    Guid? LockedById { get; set; }
    bool IsLocked { get; }
}
