/*
 * Maps a user to a DepartmentUserResponse and turns a null email into an empty string.
 */
using Prirovan.DigitalLabJournal.Application.Entities.Identity;

namespace Prirovan.DigitalLabJournal.Application.Users;

public sealed class UsersMapper
{
    public DepartmentUserResponse Map(DrasalixUser user) =>
        new() { FullName = user.FullName, Email = user.Email ?? string.Empty };
}
