/*
 * Avatar data for the edit page; IsAvatarAdded mirrors whether AvatarUri is non-blank.
 */
namespace Prirovan.DigitalLabJournal.Application.Features.Account.Manage.Queries.GetUserAvatar;

public sealed class GetUserAvatarForEditResponse
{
    public string? AvatarUri { get; set; }
    public bool IsAvatarAdded { get; set; }
}
