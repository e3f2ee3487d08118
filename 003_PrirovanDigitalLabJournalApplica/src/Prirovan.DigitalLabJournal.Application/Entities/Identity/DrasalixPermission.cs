/*
 * Permission entity with an id and a name; ApplicationUserManager stores these names as permission
 * claims.
 */
namespace Prirovan.DigitalLabJournal.Application.Entities.Identity;

public class DrasalixPermission
{
    public Guid Id { get; set; }
    public string Name { get; set; } = string.Empty;
}
