/*
 * Signs a user in with a two-factor recovery code. The handler finds the user by the UserName
 * field, which it uses as an email, and rejects locked-out accounts. It then redeems the code
 * through the user manager. On success it resets the failed-access count and returns new access
 * and refresh tokens. On failure it records a failed access attempt and returns BadRequest.
 */
using MediatR;
using Microsoft.Extensions.Localization;
using Prirovan.DigitalLabJournal.Application.Common.Contracts.Application;
using Prirovan.DigitalLabJournal.Application.Common.Managers;
using Prirovan.DigitalLabJournal.Application.Common.Models;
using Prirovan.DigitalLabJournal.Application.Common.Models.Identity;

namespace Prirovan.DigitalLabJournal.Application.Features.Account.Commands.LoginWithRecoveryCode;

public sealed class LoginWithRecoveryCodeCommand : IRequest<Result<LoginWithRecoveryCodeResponse>>
{
    public string RecoveryCode { get; set; }
    public string UserName { get; set; }
    public string ReturnUrl { get; set; }

    public sealed class LoginWithRecoveryCodeCommandHandler : IRequestHandler<LoginWithRecoveryCodeCommand, Result<LoginWithRecoveryCodeResponse>>
    {
        private readonly ApplicationUserManager _userManager;
        private readonly IAuthService _authService;
        private readonly IStringLocalizer<LoginWithRecoveryCodeCommandHandler> _localizer;

        public LoginWithRecoveryCodeCommandHandler(
            ApplicationUserManager userManager,
            IAuthService authService,
            IStringLocalizer<LoginWithRecoveryCodeCommandHandler> localizer)
        {
            _userManager = userManager;
            _authService = authService;
            _localizer = localizer;
        }

        public async Task<Result<LoginWithRecoveryCodeResponse>> Handle(LoginWithRecoveryCodeCommand request, CancellationToken cancellationToken)
        {
            // UserName goes to an email lookup, so callers must send the account's email address
            // in it.
            var user = await _userManager.FindByEmailAsync(request.UserName);

            if (user == null)
            {
                return Result<LoginWithRecoveryCodeResponse>.Response.NotFound(_localizer["Unable to load user."]);
            }

            // This check runs before redemption, so a locked-out account cannot use up one of its
            // single-use recovery codes.
            if (await _userManager.IsLockedOutAsync(user))
            {
                return Result<LoginWithRecoveryCodeResponse>.Response.BadRequest(_localizer["User account locked out."]);
            }

            // Spaces are stripped so that a code typed as "abc 12" is redeemed as "abc12".
            var recoveryCode = request.RecoveryCode.Replace(" ", string.Empty);

            var redeem = await _userManager.RedeemTwoFactorRecoveryCodeAsync(user, recoveryCode);
            if (redeem.Succeeded)
            {
                // Clears earlier failed attempts so they do not count toward a later lockout.
                await _userManager.ResetAccessFailedCountAsync(user);
                (string accessToken, string refreshToken) = await _authService.GenerateAccessAndRefreshTokens(
                    user,
                    true);

                var authResponse = new AuthResponse
                {
                    AccessToken = accessToken,
                    RefreshToken = refreshToken,
                };

                var response = new LoginWithRecoveryCodeResponse
                {
                    AuthResponse = authResponse
                };

                return Result<LoginWithRecoveryCodeResponse>.Response.Ok(response);
            }

            // A wrong code raises the failed-access count, so repeated guesses can lock the
            // account under the manager's lockout settings.
            await _userManager.AccessFailedAsync(user);
            return Result<LoginWithRecoveryCodeResponse>.Response.BadRequest(_localizer["Invalid recovery code entered."]);
        }
    }
}
