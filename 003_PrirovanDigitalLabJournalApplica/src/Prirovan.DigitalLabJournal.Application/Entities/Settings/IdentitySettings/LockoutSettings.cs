/*
 * A lockout settings entity that carries only a Guid identifier.
 */
namespace Prirovan.DigitalLabJournal.Application.Entities.Settings.IdentitySettings;

public class LockoutSettings
{
    public Guid Id { get; set; }
}
