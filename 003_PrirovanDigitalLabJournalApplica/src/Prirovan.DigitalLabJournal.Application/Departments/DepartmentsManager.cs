/*
 * Builds the department list for responses: departments are read from the identity repositories,
 * sorted by name and mapped with DepartmentsMapper, optionally with their users grouped by
 * department from UsersManager. The list is materialized and always returned as an OK result.
 */
using Prirovan.DigitalLabJournal.Application.Common.Models;
using Prirovan.DigitalLabJournal.Application.Database.Abstractions.Identities;
using Prirovan.DigitalLabJournal.Application.Users;

namespace Prirovan.DigitalLabJournal.Application.Departments;

internal sealed class DepartmentsManager
{
    private readonly IIdentitiesServiceLocator _identitiesServiceLocator;
    private readonly UsersManager _usersManager;
    private readonly DepartmentsMapper _mapper;

    public DepartmentsManager(IIdentitiesServiceLocator identitiesServiceLocator, UsersManager usersManager, DepartmentsMapper mapper)
    {
        _identitiesServiceLocator = identitiesServiceLocator;
        _usersManager = usersManager;
        _mapper = mapper;
    }

    public Result<IEnumerable<DepartmentResponse>> GetAll(bool includeUsers)
    {
        // The user grouping is fetched once and only when asked, so a call without users runs no
        // user query; a null grouping then gives every department an empty user list through the
        // ?? fallback.
        var usersByDepartment = includeUsers ? _usersManager.GetUsersByDepartment() : null;

        var departments = _identitiesServiceLocator.Departments.GetAll()
            .OrderBy(d => d.Name)
            .Select(d => _mapper.Map(d, usersByDepartment?[d.Id] ?? []))
            .ToList();

        return Result<IEnumerable<DepartmentResponse>>.Response.Ok(departments);
    }
}
