/*
 * Stored group of one department, with its name, department navigation and links to its journals;
 * the Id is nullable.
 */
using Prirovan.DigitalLabJournal.Application.Database.Abstractions.Identities.Dbo;

namespace Prirovan.DigitalLabJournal.Application.Database.Abstractions.Journals.Dbo;

public interface IGroupDbObject
{
    Guid? Id { get; }
    Guid DepartmentId { get; set; }
    string Name { get; set; }
    ICollection<IGroupJournalDbObject> GroupJournals { get; }
    IDepartmentDbObject Department { get; }
}
