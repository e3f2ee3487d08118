/*
 * An empty command type for a password reset; it carries no fields.
 */
namespace Prirovan.DigitalLabJournal.Client.Features.Identity.Account.Commands.ResetPassword;

public sealed class ResetPasswordCommand
{
}
