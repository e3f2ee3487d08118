/*
 * Carries name, surname and phone number for a profile update, all as plain strings.
 */
namespace Prirovan.DigitalLabJournal.Client.Features.Identity.Manage.Commands.UpdateUserProfile;

public sealed class UpdateUserProfileCommand
{
    public string Name { get; set; }
    public string Surname { get; set; }
    public string PhoneNumber { get; set; }
}
