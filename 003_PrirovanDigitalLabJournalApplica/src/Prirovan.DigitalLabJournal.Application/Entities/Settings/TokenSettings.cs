namespace Prirovan.DigitalLabJournal.Application.Entities.Settings;

public class TokenSettings
{
    public Guid Id { get; set; }
}
