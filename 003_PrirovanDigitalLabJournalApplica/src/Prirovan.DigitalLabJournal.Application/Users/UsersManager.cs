/*
 * Groups users by department for lookup.
 */
using Microsoft.EntityFrameworkCore;
using Prirovan.DigitalLabJournal.Application.Common.Managers;

namespace Prirovan.DigitalLabJournal.Application.Users;

internal sealed class UsersManager
{
    private readonly ApplicationUserManager _userManager;
    private readonly UsersMapper _mapper;

    public UsersManager(ApplicationUserManager userManager, UsersMapper mapper)
    {
        _userManager = userManager;
        _mapper = mapper;
    }

    /// <summary>
    /// Users without a department are filtered out in the database. Sorting by FullName happens in
    /// memory after AsEnumerable, and ToLookup keeps that order inside each department.
    /// </summary>
    public ILookup<Guid, DepartmentUserResponse> GetUsersByDepartment() =>
        _userManager.Users
            .Where(u => u.DepartmentId != null)
            .AsNoTracking()
            .AsEnumerable()
            .OrderBy(u => u.FullName)
            .ToLookup(u => u.DepartmentId!.Value, _mapper.Map);
}
