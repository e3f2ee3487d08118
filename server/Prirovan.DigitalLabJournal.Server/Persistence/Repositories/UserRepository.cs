/*
 * Loads users by a single id or by a set of ids.
 */
using Prirovan.DigitalLabJournal.Application.Database.Abstractions.Identities.Dbo;
using Prirovan.DigitalLabJournal.Application.Database.Abstractions.Identities.Repositories;

namespace Prirovan.DigitalLabJournal.Server.Persistence.Repositories;

internal sealed class UserRepository(ApplicationDbContext db) : IUserRepository
{
    /// <summary>
    /// A null id gives null without running a query, and Find checks tracked users first.
    /// </summary>
    public IUserDbObjecct? Get(Guid? id) => id is null ? null : db.Users.Find(id.Value);

    public IReadOnlyList<IUserDbObjecct> GetUsers(IEnumerable<Guid> ids)
    {
        var userIds = ids.Distinct().ToList();
        // Duplicate ids are dropped; unknown ids are missing from the result, which has no order.
        return db.Users.Where(u => userIds.Contains(u.Id)).ToList();
    }
}
