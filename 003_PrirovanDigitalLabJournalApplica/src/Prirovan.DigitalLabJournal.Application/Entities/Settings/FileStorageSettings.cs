namespace Prirovan.DigitalLabJournal.Application.Entities.Settings;

public class FileStorageSettings
{
    public Guid Id { get; set; }
}
