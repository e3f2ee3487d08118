/*
 * Department entity behind the department read view, with a settable id and a name that defaults
 * to empty.
 */
using Prirovan.DigitalLabJournal.Application.Database.Abstractions.Identities.Dbo;

namespace Prirovan.DigitalLabJournal.Application.Entities.Identity;

public class DrasalixDepartment : IDepartmentDbObject
{
    public Guid Id { get; set; }
    public string Name { get; set; } = string.Empty;
}
