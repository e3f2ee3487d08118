/*
 * Tries to replace a rejected access token; a null result means no new token was obtained.
 */
namespace Prirovan.DigitalLabJournal.Client.Contracts.Services;

public interface IRefreshTokenService
{
    Task<string?> TryRefreshToken(string rejectedAccessToken);
}
