using Prirovan.DigitalLabJournal.Application.Database.Abstractions.Journals.Dbo;

namespace Prirovan.DigitalLabJournal.Application.Temporary.Entities;

public class GroupJournal : IGroupJournalDbObject
{
    public Guid Id { get; set; }
    public Guid JournalId { get; set; }
}
