/*
 * Flattens a role entity into a list row with its ID as a string, its name, its default and static
 * flags and its audit fields. MapFromEntity fills every property except Checked.
 */
using Prirovan.DigitalLabJournal.Application.Common.Models;
using Prirovan.DigitalLabJournal.Application.Entities.Identity;

namespace Prirovan.DigitalLabJournal.Application.Features.Identity.Roles.Queries.GetRoles;

public sealed class RoleItem : AuditableDto
{
    public string Id { get; set; }
    public string? Name { get; set; }
    /// <summary>
    /// Left false by MapFromEntity; nothing in this mapping sets it.
    /// </summary>
    public bool Checked { get; set; }
    public bool IsDefault { get; set; }
    public bool IsStatic { get; set; }

    public static RoleItem MapFromEntity(DrasalixRole drasalixRole)
    {
        return new RoleItem()
        {
            Id = drasalixRole.Id.ToString(),
            Name = drasalixRole.Name,
            IsDefault = drasalixRole.IsDefault,
            IsStatic = drasalixRole.IsStatic,
            CreatedOn = drasalixRole.CreatedOn,
            CreatedBy = drasalixRole.CreatedBy,
            ModifiedOn = drasalixRole.ModifiedOn,
            ModifiedBy = drasalixRole.ModifiedBy
        };
    }
}
