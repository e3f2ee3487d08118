/*
 * Carries only the new email address for an email change.
 */
namespace Prirovan.DigitalLabJournal.Client.Features.Identity.Manage.Commands.ChangeEmail;

public sealed class ChangeEmailCommand
{
    public string NewEmail { get; set; }
}
