/*
 * Reads one user by an optional id, with a nullable result, or several users by their ids.
 */
using Prirovan.DigitalLabJournal.Application.Database.Abstractions.Identities.Dbo;

namespace Prirovan.DigitalLabJournal.Application.Database.Abstractions.Identities.Repositories;

public interface IUserRepository
{
    IUserDbObjecct? Get(Guid? id);
    IReadOnlyList<IUserDbObjecct> GetUsers(IEnumerable<Guid> ids);
}
