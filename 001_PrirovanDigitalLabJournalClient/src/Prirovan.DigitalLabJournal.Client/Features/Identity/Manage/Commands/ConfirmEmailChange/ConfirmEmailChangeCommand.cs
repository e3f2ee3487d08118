/*
 * Carries the user id, the new email and the code, all as strings, to confirm an email change.
 */
namespace Prirovan.DigitalLabJournal.Client.Features.Identity.Manage.Commands.ConfirmEmailChange;

public sealed class ConfirmEmailChangeCommand
{
    public string UserId { get; set; }
    public string Email { get; set; }
    public string Code { get; set; }
}
