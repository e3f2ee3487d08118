/*
 * Represents a journal with its QMCode, department and lock state. IsLocked depends only on
 * LockedOn being set, not on LockedById.
 */
using Prirovan.DigitalLabJournal.Application.Database.Abstractions.Journals.Dbo;

namespace Prirovan.DigitalLabJournal.Application.Temporary.Entities;

public class Journal : IJournalDbObject
{
    public Guid Id { get; set; }
    public string Name { get; set; } = string.Empty;
    public string QMCode { get; set; } = string.Empty;
    public Guid DepartmentId { get; set; }
    public DateTimeOffset? LockedOn { get; set; }
    public Guid? LockedById { get; set; }
    public bool IsLocked => LockedOn is not null;

    Guid? IJournalDbObject.Id => Id;
}
