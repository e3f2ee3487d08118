/*
 * Holds the access and refresh tokens of an authentication reply, both empty by default.
 */
namespace Prirovan.DigitalLabJournal.Application.Common.Models.Identity;

public sealed class AuthResponse
{
    public string AccessToken { get; set; } = string.Empty;
    public string RefreshToken { get; set; } = string.Empty;
}
