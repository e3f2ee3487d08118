/*
 * Copies a user-for-edit response into an update command, reducing roles and attachments to id
 * lists, then reconciling the avatar flag and attachment count with the actual data.
 */
using Prirovan.DigitalLabJournal.Application.Features.Identity.Users.Commands.UpdateUser;
using Prirovan.DigitalLabJournal.Application.Features.Identity.Users.Queries.GetUserForEdit;

namespace Prirovan.DigitalLabJournal.Client.Mapper;

public sealed class UsersMapper
{
    public UpdateUserCommand Map(GetUserForEditResponse response)
    {
        var command = new UpdateUserCommand
        {
            Id = response.Id,
            Email = response.Email,
            Name = response.Name,
            Surname = response.Surname,
            PhoneNumber = response.PhoneNumber,
            AvatarUri = response.AvatarUri,
            IsAvatarAdded = response.IsAvatarAdded,
            IsSuperAdmin = response.IsSuperAdmin,
            IsSuspended = response.IsSuspended,
            MustSendActivationEmail = response.MustSendActivationEmail,
            NumberOfAttachments = response.NumberOfAttachments,
            ConcurrencyStamp = response.ConcurrencyStamp,
            AssignedRoleIds = response.AssignedRoles.Select(o => o.Id).ToList(),
            AttachmentIds = response.AssignedAttachments?.Select(o => o.Id.ToString()).ToList(),
            DepartmentId = response.DepartmentId
        };
        
        // A non-blank avatar URI forces IsAvatarAdded to true even if the response said false;
        // otherwise the response's flag stands.
        if (!string.IsNullOrWhiteSpace(response.AvatarUri))
        {
            command.IsAvatarAdded = true;
        }

        // Null attachments leave the copied count and a null AttachmentIds; otherwise the count
        // follows the list, e.g. three attachments give 3.
        if (response.AssignedAttachments != null)
        {
            command.NumberOfAttachments = response.AssignedAttachments.Count;
        }
        return command;
    }
}
