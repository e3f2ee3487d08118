/*
 * Read-only view of a stored user: id and full name.
 */
namespace Prirovan.DigitalLabJournal.Application.Database.Abstractions.Identities.Dbo;

public interface IUserDbObjecct
{
    Guid Id { get; }
    string FullName { get; }
}
