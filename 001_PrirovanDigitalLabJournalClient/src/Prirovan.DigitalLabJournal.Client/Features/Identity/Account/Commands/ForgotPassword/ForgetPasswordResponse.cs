/*
 * Has no members, so the wrapper's status is the only result.
 */
namespace Prirovan.DigitalLabJournal.Client.Features.Identity.Account.Commands.ForgotPassword;

public sealed class ForgetPasswordResponse
{
}
