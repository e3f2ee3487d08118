/*
 * Reads the signed-in user's avatar for the edit page. The handler finds the user by the id
 * GetUserId takes from the HTTP context and returns a localized NotFound when none matches.
 * Otherwise it returns the stored AvatarUri together with a flag that tells whether an avatar is
 * set.
 */
using MediatR;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Localization;
using Prirovan.DigitalLabJournal.Application.Common.Extensions;
using Prirovan.DigitalLabJournal.Application.Common.Managers;
using Prirovan.DigitalLabJournal.Application.Common.Models;

namespace Prirovan.DigitalLabJournal.Application.Features.Account.Manage.Queries.GetUserAvatar;

public sealed class GetUserAvatarForEditQuery : IRequest<Result<GetUserAvatarForEditResponse>>
{
    public sealed class GetUserAvatarForEditQueryHandler : IRequestHandler<GetUserAvatarForEditQuery, Result<GetUserAvatarForEditResponse>>
    {
        private readonly ApplicationUserManager _userManager;
        private readonly IHttpContextAccessor _httpContextAccessor;
        private readonly IStringLocalizer<GetUserAvatarForEditQueryHandler> _localizer;

        public GetUserAvatarForEditQueryHandler(
            ApplicationUserManager userManager,
            IHttpContextAccessor httpContextAccessor,
            IStringLocalizer<GetUserAvatarForEditQueryHandler> localizer)
        {
            _userManager = userManager;
            _httpContextAccessor = httpContextAccessor;
            _localizer = localizer;
        }

        public async Task<Result<GetUserAvatarForEditResponse>> Handle(GetUserAvatarForEditQuery request, CancellationToken cancellationToken)
        {
            var user = await _userManager.FindByIdAsync(_httpContextAccessor.GetUserId()!);
            if (user == null)
            {
                return Result<GetUserAvatarForEditResponse>.Response.NotFound(_localizer["Unable to load user."]);
            }

            // IsAvatarAdded is false for a null, empty or whitespace-only AvatarUri, so a blank
            // value such as "  " counts as no avatar even though AvatarUri still carries it
            // unchanged.
            var response = new GetUserAvatarForEditResponse
            {
                AvatarUri = user.AvatarUri,
                IsAvatarAdded = !string.IsNullOrWhiteSpace(user.AvatarUri)
            };

            return Result<GetUserAvatarForEditResponse>.Response.Ok(response);
        }
    }
}
