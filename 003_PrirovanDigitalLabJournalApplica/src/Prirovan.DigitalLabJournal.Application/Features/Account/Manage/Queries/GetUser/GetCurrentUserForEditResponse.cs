/*
 * Holds the profile fields for the edit form; each is null when the stored user's value is null.
 */
namespace Prirovan.DigitalLabJournal.Application.Features.Account.Manage.Queries.GetUser;

public sealed class GetCurrentUserForEditResponse
{
    public string? Email { get; set; }
    public string? Name { get; set; }
    public string? Surname { get; set; }
    public string? PhoneNumber { get; set; }
}
