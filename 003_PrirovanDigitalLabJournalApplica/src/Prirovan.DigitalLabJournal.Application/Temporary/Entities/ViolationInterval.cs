namespace Prirovan.DigitalLabJournal.Application.Temporary.Entities;

public class ViolationInterval
{
    public Guid Id { get; set; }
}
