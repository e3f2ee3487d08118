/*
 * Carries a user's mail, first and last name and display name together with a login provider and
 * provider key; every field defaults to an empty string.
 */
namespace Prirovan.DigitalLabJournal.Application.Common.Models.Identity;

public sealed class UserInfo
{
    public string Email { get; set; } = string.Empty;
    public string FirstName { get; set; } = string.Empty;
    public string LastName { get; set; } = string.Empty;
    public string DisplayName { get; set; } = string.Empty;
    public string ProviderKey { get; set; } = string.Empty;
    public string LoginProvider { get; set; } = string.Empty;
}
