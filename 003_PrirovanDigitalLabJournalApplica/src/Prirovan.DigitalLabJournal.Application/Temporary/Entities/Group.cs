/*
 * Represents a department's group of journals exposed through IGroupDbObject. Interface callers
 * edit a separate list copied from GroupJournals on first access. SyncGroupJournals must then be
 * called to write those edits back into the mapped list; it does nothing if the copy was never
 * made.
 */
using Prirovan.DigitalLabJournal.Application.Database.Abstractions.Identities.Dbo;
using Prirovan.DigitalLabJournal.Application.Database.Abstractions.Journals.Dbo;
using Prirovan.DigitalLabJournal.Application.Entities.Identity;

namespace Prirovan.DigitalLabJournal.Application.Temporary.Entities;

public class Group : IGroupDbObject
{
    private List<IGroupJournalDbObject>? _groupJournals;

    public Guid Id { get; set; }
    public Guid DepartmentId { get; set; }
    public string Name { get; set; } = string.Empty;
    public DrasalixDepartment Department { get; set; } = null!;
    public List<GroupJournal> GroupJournals { get; set; } = [];

    Guid? IGroupDbObject.Id => Id;
    IDepartmentDbObject IGroupDbObject.Department => Department;
    /// <summary>
    /// The copy is made once, so later changes to GroupJournals are not reflected here.
    /// </summary>
    ICollection<IGroupJournalDbObject> IGroupDbObject.GroupJournals => _groupJournals ??= [.. GroupJournals];

    /// <summary>Copies the journals changed through <see cref="IGroupDbObject.GroupJournals"/> into the mapped <see cref="GroupJournals"/>.</summary>
    public void SyncGroupJournals()
    {
        if (_groupJournals is null)
        {
            return;
        }

        // The cast throws if something other than a GroupJournal was added through the interface.
        var groupJournals = _groupJournals.Cast<GroupJournal>().ToList();
        GroupJournals.Clear();
        GroupJournals.AddRange(groupJournals);
    }
}
