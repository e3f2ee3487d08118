/*
 * Carries a role's ID, name, default flag, concurrency stamp and audit fields to an edit form.
 * MapFromEntity copies them from the role entity and turns the ID into a string.
 */
using Prirovan.DigitalLabJournal.Application.Common.Models;
using Prirovan.DigitalLabJournal.Application.Entities.Identity;

namespace Prirovan.DigitalLabJournal.Application.Features.Identity.Roles.Queries.GetRoleForEdit;

public sealed class GetRoleForEditResponse : AuditableDto
{
    public string Id { get; set; }
    public bool IsDefault { get; set; }
    public string Name { get; set; }
    public string ConcurrencyStamp { get; set; }

    /// <summary>
    /// Role claims loaded by the caller are not copied into this response.
    /// </summary>
    public static GetRoleForEditResponse MapFromEntity(
        DrasalixRole? role)
    {
        return new GetRoleForEditResponse()
        {
            Id = role.Id.ToString(),
            Name = role.Name,
            IsDefault = role.IsDefault,
            ConcurrencyStamp = role.ConcurrencyStamp,
            CreatedOn = role.CreatedOn,
            CreatedBy = role.CreatedBy,
            ModifiedOn = role.ModifiedOn,
            ModifiedBy = role.ModifiedBy
        };
    }
}
