namespace Prirovan.DigitalLabJournal.Application.Temporary.Entities;

public class JournalVersion
{
    public Guid Id { get; set; }
}
