/*
 * Response record for a department with its id, name and users, which default to an empty list.
 */
using Prirovan.DigitalLabJournal.Application.Users;

namespace Prirovan.DigitalLabJournal.Application.Departments;

public sealed record DepartmentResponse
{
    public Guid Id { get; set; }
    public string Name { get; set; } = string.Empty;
    public IEnumerable<DepartmentUserResponse> Users { get; set; } = [];
}
