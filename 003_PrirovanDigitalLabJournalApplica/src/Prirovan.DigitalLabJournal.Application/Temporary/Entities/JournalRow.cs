namespace Prirovan.DigitalLabJournal.Application.Temporary.Entities;

public class JournalRow
{
    public Guid Id { get; set; }
}
