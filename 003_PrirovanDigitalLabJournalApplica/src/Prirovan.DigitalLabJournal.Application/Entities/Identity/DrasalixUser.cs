/*
 * Identity user keyed by Guid that also serves as the user read view, adding profile, status and
 * department fields, PIN and pattern hashes, attachments, claims and role links. The constructor
 * assigns a new Guid, which AssignRolesToUser copies into the role links it creates.
 */
using Microsoft.AspNetCore.Identity;
using Prirovan.DigitalLabJournal.Application.Database.Abstractions.Identities.Dbo;

namespace Prirovan.DigitalLabJournal.Application.Entities.Identity;

public class DrasalixUser : IdentityUser<Guid>, IUserDbObjecct
{
    public DrasalixUser()
    {
        Id = Guid.NewGuid();
    }

    public string? AvatarUri { get; set; }
    public string? Name { get; set; }
    public string? Surname { get; set; }
    public bool IsSuperAdmin { get; set; }
    public bool IsSuspended { get; set; }
    public bool IsStatic { get; set; }
    public bool RequiredChangePassword { get; set; }
    public Guid? DepartmentId { get; set; }
    /// <summary>
    /// Joins name and surname, then trims, so a missing part leaves no stray space; only a surname
    /// gives just the surname, and neither gives an empty string.
    /// </summary>
    public string FullName => $"{Name} {Surname}".Trim();
    public string? PasswordPinHash { get; set; }
    public string? PasswordPatternHash { get; set; }
    public List<DrasalixUserAttachment> UserAttachments { get; set; } = [];
    public ICollection<DrasalixUserClaim> Claims { get; set; } = [];
    public ICollection<DrasalixUserRole> UserRoles { get; set; } = [];
}
