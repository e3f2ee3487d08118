/*
 * Has the same fields as UpdateUserAvatarCommand: a nullable avatar URI and a flag for whether one
 * is added.
 */
namespace Prirovan.DigitalLabJournal.Client.Features.Identity.Manage.Queries.GetUserAvatar;

public sealed class GetUserAvatarForEditResponse
{
    public string? AvatarUri { get; set; }
    public bool IsAvatarAdded { get; set; }
}
