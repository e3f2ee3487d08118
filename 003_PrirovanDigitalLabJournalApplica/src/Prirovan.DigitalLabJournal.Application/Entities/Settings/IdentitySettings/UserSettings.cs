/*
 * A user settings entity that carries only a Guid identifier.
 */
namespace Prirovan.DigitalLabJournal.Application.Entities.Settings.IdentitySettings;

public class UserSettings
{
    public Guid Id { get; set; }
}
