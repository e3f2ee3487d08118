/*
 * Carries a nullable avatar URI and a flag for whether an avatar is added.
 */
namespace Prirovan.DigitalLabJournal.Client.Features.Identity.Manage.Commands.UpdateUserAvatar;

public sealed class UpdateUserAvatarCommand
{
    public string? AvatarUri { get; set; }
    public bool IsAvatarAdded { get; set; }
}
