/*
 * Carries only the code entered when enabling an authenticator.
 */
namespace Prirovan.DigitalLabJournal.Client.Features.Identity.Manage.Commands.EnableAuthenticator;

public sealed class EnableAuthenticatorCommand
{
    public string Code { get; set; }
}
