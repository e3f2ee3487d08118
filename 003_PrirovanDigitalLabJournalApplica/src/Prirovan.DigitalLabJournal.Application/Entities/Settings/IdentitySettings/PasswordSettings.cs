/*
 * A password settings entity that carries only a Guid identifier.
 */
namespace Prirovan.DigitalLabJournal.Application.Entities.Settings.IdentitySettings;

public class PasswordSettings
{
    public Guid Id { get; set; }
}
