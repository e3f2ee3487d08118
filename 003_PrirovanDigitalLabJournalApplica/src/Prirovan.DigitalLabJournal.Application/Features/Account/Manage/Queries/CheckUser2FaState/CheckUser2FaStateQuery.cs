/*
 * Reports whether the signed-in user has two-factor authentication enabled, with a localized
 * status message that depends on that flag. It reads the user state without changing it, and
 * returns NotFound when the user cannot be loaded.
 */
using MediatR;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Localization;
using Prirovan.DigitalLabJournal.Application.Common.Extensions;
using Prirovan.DigitalLabJournal.Application.Common.Managers;
using Prirovan.DigitalLabJournal.Application.Common.Models;

namespace Prirovan.DigitalLabJournal.Application.Features.Account.Manage.Queries.CheckUser2FaState;

public sealed class CheckUser2FaStateQuery : IRequest<Result<CheckUser2FaStateResponse>>
{
    public sealed class CheckUser2FaStateQueryHandler : IRequestHandler<CheckUser2FaStateQuery, Result<CheckUser2FaStateResponse>>
    {
        private readonly ApplicationUserManager _userManager;
        private readonly IHttpContextAccessor _httpContextAccessor;
        private readonly IStringLocalizer<CheckUser2FaStateQueryHandler> _localizer;

        public CheckUser2FaStateQueryHandler(
            ApplicationUserManager userManager,
            IHttpContextAccessor httpContextAccessor,
            IStringLocalizer<CheckUser2FaStateQueryHandler> localizer)
        {
            _userManager = userManager;
            _httpContextAccessor = httpContextAccessor;
            _localizer = localizer;
        }

        public async Task<Result<CheckUser2FaStateResponse>> Handle(CheckUser2FaStateQuery request, CancellationToken cancellationToken)
        {
            var user = await _userManager.FindByIdAsync(_httpContextAccessor.GetUserId()!);
            if (user == null)
            {
                return Result<CheckUser2FaStateResponse>.Response.NotFound(_localizer["Unable to load user."]);
            }

            // The flag is read once and then used for both the IsTwoFactorEnabled value and the
            // choice of message.
            var isTwoFactorEnabled = await _userManager.GetTwoFactorEnabledAsync(user);
            var response = new CheckUser2FaStateResponse
            {
                IsTwoFactorEnabled = isTwoFactorEnabled,
                StatusMessage = isTwoFactorEnabled
                    ? _localizer["Two-factor authentication is enabled."]
                    : _localizer["Cannot generate recovery codes for user because they do not have 2FA enabled."]
            };

            return Result<CheckUser2FaStateResponse>.Response.Ok(response);
        }
    }
}
