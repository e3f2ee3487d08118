namespace Prirovan.DigitalLabJournal.Application.Temporary.Entities;

public class Journal
{
    public Guid Id { get; set; }
}
