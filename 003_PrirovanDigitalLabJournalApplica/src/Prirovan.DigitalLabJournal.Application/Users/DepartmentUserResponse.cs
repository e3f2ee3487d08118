/*
 * Holds a user's full name and email for department listings.
 */
namespace Prirovan.DigitalLabJournal.Application.Users;

public sealed record DepartmentUserResponse
{
    public string FullName { get; set; } = string.Empty;
    public string Email { get; set; } = string.Empty;
}
