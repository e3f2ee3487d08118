/*
 * Exchanges an expired access token plus its refresh token for a new pair. The handler reads the
 * principal from the old access token and loads the user. It then checks the refresh token and its
 * expiry time, which are both stored as user authentication tokens under the constants below. Only
 * when every check passes does IAuthService issue new tokens. Every failure returns the same
 * Unauthorized result, so the caller cannot tell which check failed.
 */
using System.Globalization;
using System.Security.Claims;
using MediatR;
using Microsoft.Extensions.Localization;
using Microsoft.IdentityModel.Tokens;
using Prirovan.DigitalLabJournal.Application.Common.Contracts.Application;
using Prirovan.DigitalLabJournal.Application.Common.Contracts.Infrastructure.DateAndTime;
using Prirovan.DigitalLabJournal.Application.Common.Contracts.Infrastructure.Identity;
using Prirovan.DigitalLabJournal.Application.Common.Managers;
using Prirovan.DigitalLabJournal.Application.Common.Models;
using Prirovan.DigitalLabJournal.Application.Common.Models.Identity;

namespace Prirovan.DigitalLabJournal.Application.Features.Account.Commands.RefreshToken;

public sealed class RefreshTokenCommand : IRequest<Result<AuthResponse>>
{
    public string AccessToken { get; set; } = string.Empty;
    public string RefreshToken { get; set; } = string.Empty;

    internal sealed class RefreshTokenCommandHandler : IRequestHandler<RefreshTokenCommand, Result<AuthResponse>>
    {
        /// <summary>
        /// These three names are the provider and keys used to read the stored tokens, so they must
        /// match the names under which those tokens are written.
        /// </summary>
        internal const string LoginProvider = "DigitalLabJournal";
        internal const string RefreshTokenName = nameof(RefreshToken);
        internal const string ExpiryTimeName = "RefreshTokenExpiryTime";

        private readonly ApplicationUserManager _userManager;
        private readonly ITokenGeneratorService _tokenGeneratorService;
        private readonly IAuthService _authService;
        private readonly IDateTimeOffsetProvider _dateTimeOffsetProvider;
        private readonly IStringLocalizer<RefreshTokenCommandHandler> _localizer;

        public RefreshTokenCommandHandler(ApplicationUserManager userManager, ITokenGeneratorService tokenGeneratorService, IAuthService authService,
            IDateTimeOffsetProvider dateTimeOffsetProvider, IStringLocalizer<RefreshTokenCommandHandler> localizer)
        {
            _userManager = userManager;
            _tokenGeneratorService = tokenGeneratorService;
            _authService = authService;
            _dateTimeOffsetProvider = dateTimeOffsetProvider;
            _localizer = localizer;
        }

        public async Task<Result<AuthResponse>> Handle(RefreshTokenCommand request, CancellationToken cancellationToken)
        {
            // One result is built up front and reused for every rejection, so all failures look
            // the same to the client.
            var invalid = Result<AuthResponse>.Response.Unauthorized(_localizer["Invalid access or refresh token."], false);

            ClaimsPrincipal principal;
            try
            {
                // The token is read even though it has expired. Only SecurityTokenException and
                // ArgumentException are turned into Unauthorized, and any other exception
                // propagates.
                principal = _tokenGeneratorService.GetPrincipalFromExpiredToken(request.AccessToken);
            }
            catch (Exception exception) when (exception is SecurityTokenException or ArgumentException)
            {
                return invalid;
            }

            var user = await _userManager.GetUserAsync(principal);
            // The checks short-circuit in this order: missing user, refresh token mismatch (a
            // missing stored token never equals the request value), expiry missing or not
            // parseable with the invariant culture, and expiry not in the future. An expiry
            // exactly equal to now counts as expired.
            if (user is null
                || await _userManager.GetAuthenticationTokenAsync(user, LoginProvider, RefreshTokenName) != request.RefreshToken
                || !DateTimeOffset.TryParse(await _userManager.GetAuthenticationTokenAsync(user, LoginProvider, ExpiryTimeName), CultureInfo.InvariantCulture, out var expiryTime)
                || expiryTime <= _dateTimeOffsetProvider.GetNow())
            {
                return invalid;
            }

            // New tokens are issued only after every check has passed. The user's HasPasswordAsync
            // result is passed along to the token generation.
            var (accessToken, refreshToken) = await _authService.GenerateAccessAndRefreshTokens(user, await _userManager.HasPasswordAsync(user));

            return Result<AuthResponse>.Response.Ok(new AuthResponse { AccessToken = accessToken, RefreshToken = refreshToken });
        }
    }
}
