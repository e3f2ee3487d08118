/*
 * An empty command type for resending email confirmation; it carries no fields.
 */
namespace Prirovan.DigitalLabJournal.Client.Features.Identity.Account.Commands.ResendEmailConfirmation;

public sealed class ResendEmailConfirmationCommand
{
}
