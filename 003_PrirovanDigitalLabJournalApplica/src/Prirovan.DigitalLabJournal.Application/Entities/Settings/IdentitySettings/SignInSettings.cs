/*
 * A sign-in settings entity that carries only a Guid identifier.
 */
namespace Prirovan.DigitalLabJournal.Application.Entities.Settings.IdentitySettings;

public class SignInSettings
{
    public Guid Id { get; set; }
}
