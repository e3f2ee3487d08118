/*
 * Flattens a user entity into a list row and turns its GUID ID into a string.
 */
using Prirovan.DigitalLabJournal.Application.Entities.Identity;

namespace Prirovan.DigitalLabJournal.Application.Features.Identity.Users.Queries.GetUsers;

public sealed class UserItem
{
    public string Id { get; set; } = string.Empty;
    public string? Email { get; set; }
    public string? Name { get; set; }
    public string? Surname { get; set; }
    public Guid? DepartmentId { get; set; }
    public bool IsSuspended { get; set; }
    public bool IsStatic { get; set; }

    /// <summary>
    /// A static method with one entity parameter, so it can be passed straight to Select as a
    /// method group.
    /// </summary>
    public static UserItem MapFromEntity(DrasalixUser user) => new()
    {
        Id = user.Id.ToString(),
        Email = user.Email,
        Name = user.Name,
        Surname = user.Surname,
        DepartmentId = user.DepartmentId,
        IsSuspended = user.IsSuspended,
        IsStatic = user.IsStatic
    };
}
