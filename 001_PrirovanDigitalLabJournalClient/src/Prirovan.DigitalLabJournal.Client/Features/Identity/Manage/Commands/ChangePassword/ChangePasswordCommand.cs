/*
 * Holds the old password, the new one and its confirmation; nothing in this type checks that the
 * two new values match.
 */
namespace Prirovan.DigitalLabJournal.Client.Features.Identity.Manage.Commands.ChangePassword;

public sealed class ChangePasswordCommand
{
    public string OldPassword { get; set; }
    public string NewPassword { get; set; }
    public string ConfirmNewPassword { get; set; }
}
