/*
 * Read-only view of a stored department: its id and name.
 */
namespace Prirovan.DigitalLabJournal.Application.Database.Abstractions.Identities.Dbo;

public interface IDepartmentDbObject
{
    Guid Id { get; }
    string Name { get; }
}
