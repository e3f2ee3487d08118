/*
 * Produces a fresh set of two-factor recovery codes for the signed-in user and is handled through
 * MediatR. The handler looks up the user by the id that GetUserId reads from the current HTTP
 * context. It refuses users without two-factor authentication, then asks the user manager for ten
 * codes and returns them with a localized status message. Each failure ends early with a localized
 * NotFound or BadRequest result.
 */
using MediatR;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Localization;
using Prirovan.DigitalLabJournal.Application.Common.Extensions;
using Prirovan.DigitalLabJournal.Application.Common.Managers;
using Prirovan.DigitalLabJournal.Application.Common.Models;

namespace Prirovan.DigitalLabJournal.Application.Features.Account.Manage.Queries.GenerateRecoveryCodes;

public sealed class GenerateRecoveryCodesQuery : IRequest<Result<GenerateRecoveryCodesResponse>>
{
    public sealed class GenerateRecoveryCodesQueryHandler : IRequestHandler<GenerateRecoveryCodesQuery, Result<GenerateRecoveryCodesResponse>>
    {
        private readonly ApplicationUserManager _userManager;
        private readonly IHttpContextAccessor _httpContextAccessor;
        private readonly IStringLocalizer<GenerateRecoveryCodesQueryHandler> _localizer;

        public GenerateRecoveryCodesQueryHandler(
            ApplicationUserManager userManager,
            IHttpContextAccessor httpContextAccessor,
            IStringLocalizer<GenerateRecoveryCodesQueryHandler> localizer)
        {
            _userManager = userManager;
            _httpContextAccessor = httpContextAccessor;
            _localizer = localizer;
        }

        public async Task<Result<GenerateRecoveryCodesResponse>> Handle(GenerateRecoveryCodesQuery request, CancellationToken cancellationToken)
        {
            var user = await _userManager.FindByIdAsync(_httpContextAccessor.GetUserId()!);
            if (user == null)
            {
                return Result<GenerateRecoveryCodesResponse>.Response.NotFound(_localizer["Unable to load user."]);
            }

            // This check runs before any codes are generated, so an account without two-factor
            // authentication gets a BadRequest and no codes are created for it.
            if (!await _userManager.GetTwoFactorEnabledAsync(user))
            {
                return Result<GenerateRecoveryCodesResponse>.Response.BadRequest(_localizer["Cannot generate recovery codes for user because they do not have 2FA enabled."]);
            }

            // The second argument fixes the count at ten, and the returned codes are copied into
            // an array for the response.
            var response = new GenerateRecoveryCodesResponse
            {
                RecoveryCodes = (await _userManager.GenerateNewTwoFactorRecoveryCodesAsync(user, 10))!.ToArray(),
                StatusMessage = _localizer["You have generated new recovery codes."]
            };

            return Result<GenerateRecoveryCodesResponse>.Response.Ok(response);
        }
    }
}
