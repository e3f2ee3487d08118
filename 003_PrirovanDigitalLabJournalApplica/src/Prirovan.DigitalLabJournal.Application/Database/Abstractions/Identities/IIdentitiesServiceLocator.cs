/*
 * Gives access to the user and department repositories through one injected object.
 */
using Prirovan.DigitalLabJournal.Application.Database.Abstractions.Identities.Repositories;

namespace Prirovan.DigitalLabJournal.Application.Database.Abstractions.Identities;

public interface IIdentitiesServiceLocator
{
    IUserRepository Users { get; }
    IDepartmentRepository Departments { get; }
}
