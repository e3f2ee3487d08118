/*
 * Resets the signed-in user's authenticator. The handler loads the user, disables two-factor, then
 * resets the authenticator key, so the old app's codes no longer match. It then generates a fresh
 * access and refresh token pair through IAuthService and returns it with a status message. To turn
 * two-factor on again, the user must verify a code from the new key through
 * EnableAuthenticatorCommand.
 */
using MediatR;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Localization;
using Prirovan.DigitalLabJournal.Application.Common.Contracts.Application;
using Prirovan.DigitalLabJournal.Application.Common.Extensions;
using Prirovan.DigitalLabJournal.Application.Common.Managers;
using Prirovan.DigitalLabJournal.Application.Common.Models;
using Prirovan.DigitalLabJournal.Application.Common.Models.Identity;

namespace Prirovan.DigitalLabJournal.Application.Features.Account.Manage.Commands.ResetAuthenticator;

public sealed class ResetAuthenticatorCommand : IRequest<Result<ResetAuthenticatorResponse>>
{
    public sealed class ResetAuthenticatorCommandHandler : IRequestHandler<ResetAuthenticatorCommand, Result<ResetAuthenticatorResponse>>
    {
        private readonly ApplicationUserManager _userManager;
        private readonly IAuthService _authService;
        private readonly IHttpContextAccessor _httpContextAccessor;
        private readonly IStringLocalizer<ResetAuthenticatorCommandHandler> _localizer;

        public ResetAuthenticatorCommandHandler(
            ApplicationUserManager userManager,
            IAuthService authService,
            IHttpContextAccessor httpContextAccessor,
            IStringLocalizer<ResetAuthenticatorCommandHandler> localizer)
        {
            _userManager = userManager;
            _authService = authService;
            _httpContextAccessor = httpContextAccessor;
            _localizer = localizer;
        }

        public async Task<Result<ResetAuthenticatorResponse>> Handle(ResetAuthenticatorCommand request, CancellationToken cancellationToken)
        {
            var user = await _userManager.FindByIdAsync(_httpContextAccessor.GetUserId()!);
            if (user == null)
            {
                return Result<ResetAuthenticatorResponse>.Response.NotFound(_localizer["Unable to load user."]);
            }

            // Two-factor is switched off before the key changes, so the user is not left with
            // two-factor required and no working key.
            await _userManager.SetTwoFactorEnabledAsync(user, false);
            await _userManager.ResetAuthenticatorKeyAsync(user);

            (string accessToken, string refreshToken) = await _authService.GenerateAccessAndRefreshTokens(user, await _userManager.HasPasswordAsync(user));

            var response = new ResetAuthenticatorResponse
            {
                AuthResponse = new AuthResponse { AccessToken = accessToken, RefreshToken = refreshToken },
                StatusMessage = _localizer["Your authenticator app key has been reset, you will need to configure your authenticator app using the new key."]
            };

            return Result<ResetAuthenticatorResponse>.Response.Ok(response);
        }
    }
}
