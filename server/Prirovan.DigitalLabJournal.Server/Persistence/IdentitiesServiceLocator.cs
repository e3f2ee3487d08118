/*
 * Hands out the user and department repositories, both created once on the same context instance,
 * so they share one change tracker.
 */
using Prirovan.DigitalLabJournal.Application.Database.Abstractions.Identities;
using Prirovan.DigitalLabJournal.Application.Database.Abstractions.Identities.Repositories;
using Prirovan.DigitalLabJournal.Server.Persistence.Repositories;

namespace Prirovan.DigitalLabJournal.Server.Persistence;

internal sealed class IdentitiesServiceLocator(ApplicationDbContext db) : IIdentitiesServiceLocator
{
    public IUserRepository Users { get; } = new UserRepository(db);
    public IDepartmentRepository Departments { get; } = new DepartmentRepository(db);
}
