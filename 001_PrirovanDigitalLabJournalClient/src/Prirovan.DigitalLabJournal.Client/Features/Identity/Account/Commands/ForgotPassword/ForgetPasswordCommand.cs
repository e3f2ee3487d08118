/*
 * POST body carrying only the email address for a forgotten password.
 */
namespace Prirovan.DigitalLabJournal.Client.Features.Identity.Account.Commands.ForgotPassword;

public sealed class ForgetPasswordCommand
{
    public string Email { get; set; }
}
