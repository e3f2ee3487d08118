/*
 * Returned after an authenticator is enabled. RecoveryCodes is set only when new codes were
 * created.
 */
namespace Prirovan.DigitalLabJournal.Application.Features.Account.Manage.Commands.EnableAuthenticator;

public sealed class EnableAuthenticatorResponse
{
    public string SuccessMessage { get; set; }
    public bool ShowRecoveryCodes { get; set; }
    public string[] RecoveryCodes { get; set; }
}
