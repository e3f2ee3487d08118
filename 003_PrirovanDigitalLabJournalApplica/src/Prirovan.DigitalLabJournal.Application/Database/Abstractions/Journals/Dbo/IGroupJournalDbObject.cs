/*
 * Link from a group to one journal by journal id.
 */
namespace Prirovan.DigitalLabJournal.Application.Database.Abstractions.Journals.Dbo;

public interface IGroupJournalDbObject
{
    Guid JournalId { get; set; }
}
