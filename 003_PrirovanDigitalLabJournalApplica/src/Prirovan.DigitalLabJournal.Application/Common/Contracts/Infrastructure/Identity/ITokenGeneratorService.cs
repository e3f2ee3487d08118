using System.Security.Claims;
using Prirovan.DigitalLabJournal.Application.Entities.Identity;

namespace Prirovan.DigitalLabJournal.Application.Common.Contracts.Infrastructure.Identity
{
    /// <summary>
    /// Issues access and refresh tokens. GetPrincipalFromExpiredToken reads claims from a token
    /// past its lifetime, so the user can still be identified once the access token has expired.
    /// hasPassword defaults to true.
    /// </summary>
    public interface ITokenGeneratorService
    {
        /// <summary>
        /// Generates the access token for the user.
        /// </summary>
        /// <param name="user">The user that wants the access token.</param>
        /// <param name="hasPassword">Whether or not this user has a password.</param>
        /// <returns></returns>
        Task<string> GenerateAccessTokenAsync(DrasalixUser user, bool hasPassword = true);

        /// <summary>
        /// Generates the refresh token.
        /// </summary>
        /// <returns></returns>
        string GenerateRefreshToken();

        /// <summary>
        /// Gets the Claim-principal using the expired token.
        /// </summary>
        /// <param name="token"></param>
        /// <returns></returns>
        ClaimsPrincipal GetPrincipalFromExpiredToken(string token);
    }
}
