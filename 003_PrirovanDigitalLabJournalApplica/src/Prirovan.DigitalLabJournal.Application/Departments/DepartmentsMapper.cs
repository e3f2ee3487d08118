using Prirovan.DigitalLabJournal.Application.Database.Abstractions.Identities.Dbo;
using Prirovan.DigitalLabJournal.Application.Users;

namespace Prirovan.DigitalLabJournal.Application.Departments;

public sealed class DepartmentsMapper
{
    /// <summary>
    /// Copies the given users into a new list, so the response does not keep the caller's sequence.
    /// </summary>
    public DepartmentResponse Map(IDepartmentDbObject department, IEnumerable<DepartmentUserResponse> users) =>
        new() { Id = department.Id, Name = department.Name, Users = users.ToList() };
}
