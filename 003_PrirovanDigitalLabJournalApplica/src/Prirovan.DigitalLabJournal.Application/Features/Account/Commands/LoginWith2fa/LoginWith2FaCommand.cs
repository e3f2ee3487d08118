/*
 * Signs a user in with a password plus an authenticator code. The handler first runs a password
 * sign-in, and only when Identity reports that a second factor is required does it verify the code
 * and issue tokens through the auth service. Failed password attempts count toward lockout because
 * the sign-in passes lockoutOnFailure as true. Every other sign-in outcome becomes an error
 * result.
 */
using MediatR;
using Microsoft.AspNetCore.Identity;
using Microsoft.Extensions.Localization;
using System.Net;
using System.Security.Claims;
using Prirovan.DigitalLabJournal.Application.Common.Contracts.Application;
using Prirovan.DigitalLabJournal.Application.Common.Extensions;
using Prirovan.DigitalLabJournal.Application.Common.Managers;
using Prirovan.DigitalLabJournal.Application.Common.Models;
using Prirovan.DigitalLabJournal.Application.Common.Models.Identity;
using Prirovan.DigitalLabJournal.Application.Entities.Identity;

namespace Prirovan.DigitalLabJournal.Application.Features.Account.Commands.LoginWith2fa;

public sealed class LoginWith2FaCommand : IRequest<Result<LoginWith2FaResponse>>
{
    public string UserName { get; set; }
    public string Password { get; set; }
    public string TwoFactorCode { get; set; }
    public bool RememberMachine { get; set; }

    public sealed class LoginWith2FaCommandHandler : IRequestHandler<LoginWith2FaCommand, Result<LoginWith2FaResponse>>
    {
        private readonly ApplicationUserManager _userManager;
        private readonly SignInManager<DrasalixUser> _signInManager;
        private readonly IAuthService _authService;
        private readonly IStringLocalizer<LoginWith2FaCommandHandler> _localizer;

        public LoginWith2FaCommandHandler(
            ApplicationUserManager userManager,
            SignInManager<DrasalixUser> signInManager,
            IAuthService authService,
            IStringLocalizer<LoginWith2FaCommandHandler> localizer)
        {
            _userManager = userManager;
            _signInManager = signInManager;
            _authService = authService;
            _localizer = localizer;
        }

        public async Task<Result<LoginWith2FaResponse>> Handle(LoginWith2FaCommand request, CancellationToken cancellationToken)
        {
            // Arguments are not persistent and lockout on failure; a correct password on a
            // 2FA-enabled account comes back as not succeeded with RequiresTwoFactor set.
            var result = await _signInManager.PasswordSignInAsync(request.UserName, request.Password, false, true);

            if (!result.Succeeded && result.RequiresTwoFactor)
            {
                // The user is looked up by treating UserName as an email address.
                var user = await _userManager.FindByEmailAsync(request.UserName);
                if (user == null)
                {
                    return Result<LoginWith2FaResponse>.Response.NotFound(_localizer["Invalid login attempt."]);
                }

                // Spaces and hyphens are stripped, so "123 456" or "123-456" becomes "123456"
                // before verification.
                var authenticatorCode = request.TwoFactorCode.Replace(" ", string.Empty).Replace("-", string.Empty);

                // The provider name comes from a newly built IdentityOptions, so it is the default
                // authenticator provider name and not any value configured at startup.
                if (await _userManager.VerifyTwoFactorTokenAsync(user, new IdentityOptions().Tokens.AuthenticatorTokenProvider, authenticatorCode))
                {
                    (string accessToken, string refreshToken) = await _authService.GenerateAccessAndRefreshTokens(
                        user,
                        true);

                    var authResponse = new AuthResponse
                    {
                        AccessToken = accessToken,
                        RefreshToken = refreshToken,
                    };

                    var response = new LoginWith2FaResponse
                    {
                        AuthResponse = authResponse
                    };

                    return Result<LoginWith2FaResponse>.Response.Ok(response);
                }

                return Result<LoginWith2FaResponse>.Response.BadRequest(_localizer["Invalid authenticator code entered."]);
            }

            // Reached for every outcome without a pending second factor, whether sign-in
            // succeeded, failed, was locked out or was not allowed; all are reported with status
            // 500.
            return Result<LoginWith2FaResponse>.Response.AddErrors(result.ToApplicationResult(_localizer), HttpStatusCode.InternalServerError);
        }
    }
}
