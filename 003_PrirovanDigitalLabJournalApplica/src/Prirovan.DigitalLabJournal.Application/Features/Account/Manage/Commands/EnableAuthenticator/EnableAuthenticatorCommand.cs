/*
 * Turns on two-factor authentication for the signed-in user after checking a code from an
 * authenticator app. The handler normalises the code, verifies it with the authenticator token
 * provider named in the user manager's options, and enables two-factor. If the user has no
 * recovery codes left, it creates ten new ones and returns them to be shown. A wrong code returns
 * BadRequest keyed to the Code field and leaves two-factor unchanged.
 */
using MediatR;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Localization;
using System.Net;
using Prirovan.DigitalLabJournal.Application.Common.Extensions;
using Prirovan.DigitalLabJournal.Application.Common.Managers;
using Prirovan.DigitalLabJournal.Application.Common.Models;

namespace Prirovan.DigitalLabJournal.Application.Features.Account.Manage.Commands.EnableAuthenticator;

public sealed class EnableAuthenticatorCommand : IRequest<Result<EnableAuthenticatorResponse>>
{
    public string Code { get; set; }

    public sealed class EnableAuthenticatorCommandHandler : IRequestHandler<EnableAuthenticatorCommand, Result<EnableAuthenticatorResponse>>
    {
        private readonly ApplicationUserManager _userManager;
        private readonly IHttpContextAccessor _httpContextAccessor;
        private readonly IStringLocalizer<EnableAuthenticatorCommandHandler> _localizer;

        public EnableAuthenticatorCommandHandler(
            ApplicationUserManager userManager,
            IHttpContextAccessor httpContextAccessor,
            IStringLocalizer<EnableAuthenticatorCommandHandler> localizer)
        {
            _userManager = userManager;
            _httpContextAccessor = httpContextAccessor;
            _localizer = localizer;
        }

        public async Task<Result<EnableAuthenticatorResponse>> Handle(EnableAuthenticatorCommand request, CancellationToken cancellationToken)
        {
            var user = await _userManager.FindByIdAsync(_httpContextAccessor.GetUserId()!);
            if (user == null)
            {
                return Result<EnableAuthenticatorResponse>.Response.NotFound(_localizer["Unable to load user."]);
            }

            // Spaces and dashes are removed, so "123 456" or "123-456" is verified as "123456".
            var verificationCode = request.Code.Replace(" ", string.Empty).Replace("-", string.Empty);
            if (!await _userManager.VerifyTwoFactorTokenAsync(user, _userManager.Options.Tokens.AuthenticatorTokenProvider, verificationCode))
            {
                return Result<EnableAuthenticatorResponse>.Response.AddErrors(
                    new Dictionary<string, string> { [nameof(Code)] = _localizer["Verification code is invalid."] },
                    HttpStatusCode.BadRequest);
            }

            // This runs only after verification succeeds, so a wrong code never enables
            // two-factor.
            await _userManager.SetTwoFactorEnabledAsync(user, true);

            var response = new EnableAuthenticatorResponse { SuccessMessage = _localizer["Your authenticator app has been verified."] };
            // Codes are created only when the count is zero. A user who already holds codes keeps
            // them, and the response then has ShowRecoveryCodes false and no RecoveryCodes.
            if (await _userManager.CountRecoveryCodesAsync(user) == 0)
            {
                response.RecoveryCodes = (await _userManager.GenerateNewTwoFactorRecoveryCodesAsync(user, 10))!.ToArray();
                response.ShowRecoveryCodes = true;
            }

            return Result<EnableAuthenticatorResponse>.Response.Ok(response);
        }
    }
}
