/*
 * POST body that pairs a user name with its email confirmation code.
 */
namespace Prirovan.DigitalLabJournal.Client.Features.Identity.Account.Commands.ConfirmEmail;

public sealed class ConfirmEmailCommand
{
    public string UserName { get; set; }
    public string Code { get; set; }
}
