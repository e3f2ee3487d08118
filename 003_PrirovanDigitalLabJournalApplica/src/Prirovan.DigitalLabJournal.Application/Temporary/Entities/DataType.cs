namespace Prirovan.DigitalLabJournal.Application.Temporary.Entities;

public class DataType
{
    public Guid Id { get; set; }
}
