namespace Prirovan.DigitalLabJournal.Application.Temporary.Entities;

public class JournalColumn
{
    public Guid Id { get; set; }
}
