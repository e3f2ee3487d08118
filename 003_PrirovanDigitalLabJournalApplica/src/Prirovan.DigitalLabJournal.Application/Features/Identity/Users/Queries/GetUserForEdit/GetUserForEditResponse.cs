/*
 * Holds one user's editable data as filled by GetUserForEditQuery: profile fields and flags, the
 * concurrency stamp, the department, the assigned roles as RoleItem entries, and the attachment
 * entities themselves.
 */
using Prirovan.DigitalLabJournal.Application.Entities.Identity;
using Prirovan.DigitalLabJournal.Application.Features.Identity.Roles.Queries.GetRoles;

namespace Prirovan.DigitalLabJournal.Application.Features.Identity.Users.Queries.GetUserForEdit;

public sealed class GetUserForEditResponse
{
    public string? Id { get; set; }
    public string? Email { get; set; }
    public string? Name { get; set; }
    public string? Surname { get; set; }
    public string? PhoneNumber { get; set; }
    public string? AvatarUri { get; set; }
    public bool IsAvatarAdded { get; set; }
    public bool IsSuperAdmin { get; set; }
    public bool IsSuspended { get; set; }
    public bool MustSendActivationEmail { get; set; }
    public int NumberOfAttachments { get; set; }
    public string? ConcurrencyStamp { get; set; }
    public Guid? DepartmentId { get; set; }
    /// <summary>
    /// Defaults to an empty list rather than null.
    /// </summary>
    public List<RoleItem> AssignedRoles { get; set; } = [];
    public List<DrasalixUserAttachment>? AssignedAttachments { get; set; }
}
