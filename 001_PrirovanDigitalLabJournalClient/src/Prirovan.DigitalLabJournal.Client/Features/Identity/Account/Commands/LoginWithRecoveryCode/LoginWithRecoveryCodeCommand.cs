/*
 * Carries the user name and the recovery code for a sign-in that uses a recovery code.
 */
namespace Prirovan.DigitalLabJournal.Client.Features.Identity.Account.Commands.LoginWithRecoveryCode;

public sealed class LoginWithRecoveryCodeCommand
{
    public string RecoveryCode { get; set; }
    public string UserName { get; set; }
}
