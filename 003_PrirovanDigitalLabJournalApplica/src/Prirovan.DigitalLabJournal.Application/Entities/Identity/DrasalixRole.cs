/*
 * Identity role keyed by Guid with default and static flags, audit fields and its role claims; the
 * constructor assigns a new Guid, so a new role has an id before it is stored.
 */
using Microsoft.AspNetCore.Identity;

namespace Prirovan.DigitalLabJournal.Application.Entities.Identity;

public class DrasalixRole : IdentityRole<Guid>
{
    public DrasalixRole()
    {
        Id = Guid.NewGuid();
    }

    public bool IsDefault { get; set; }
    public bool IsStatic { get; set; }
    public DateTimeOffset CreatedOn { get; set; }
    public string? CreatedBy { get; set; }
    public DateTimeOffset? ModifiedOn { get; set; }
    public string? ModifiedBy { get; set; }
    public ICollection<DrasalixRoleClaim> RoleClaims { get; set; } = [];
}
