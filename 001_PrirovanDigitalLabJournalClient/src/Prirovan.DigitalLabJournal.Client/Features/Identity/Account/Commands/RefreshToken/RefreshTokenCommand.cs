/*
 * Pairs an access token with its refresh token; RefreshTokenService fills both from local storage.
 */
namespace Prirovan.DigitalLabJournal.Client.Features.Identity.Account.Commands.RefreshToken;

public sealed class RefreshTokenCommand
{
    public string AccessToken { get; set; }
    public string RefreshToken { get; set; }
}
