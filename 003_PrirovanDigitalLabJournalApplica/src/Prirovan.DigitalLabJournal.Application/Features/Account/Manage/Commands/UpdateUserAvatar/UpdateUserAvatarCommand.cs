/*
 * Sets or clears the signed-in user's avatar URI and saves the user through the user manager. A
 * failed update returns the identity errors as InternalServerError.
 */
using MediatR;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Localization;
using System.Net;
using Prirovan.DigitalLabJournal.Application.Common.Extensions;
using Prirovan.DigitalLabJournal.Application.Common.Managers;
using Prirovan.DigitalLabJournal.Application.Common.Models;

namespace Prirovan.DigitalLabJournal.Application.Features.Account.Manage.Commands.UpdateUserAvatar;

public sealed class UpdateUserAvatarCommand : IRequest<Result<string>>
{
    public string? AvatarUri { get; set; }
    public bool IsAvatarAdded { get; set; }

    public sealed class UpdateUserAvatarCommandHandler : IRequestHandler<UpdateUserAvatarCommand, Result<string>>
    {
        private readonly ApplicationUserManager _userManager;
        private readonly IHttpContextAccessor _httpContextAccessor;
        private readonly IStringLocalizer<UpdateUserAvatarCommandHandler> _localizer;

        public UpdateUserAvatarCommandHandler(
            ApplicationUserManager userManager,
            IHttpContextAccessor httpContextAccessor,
            IStringLocalizer<UpdateUserAvatarCommandHandler> localizer)
        {
            _userManager = userManager;
            _httpContextAccessor = httpContextAccessor;
            _localizer = localizer;
        }

        public async Task<Result<string>> Handle(UpdateUserAvatarCommand request, CancellationToken cancellationToken)
        {
            var user = await _userManager.FindByIdAsync(_httpContextAccessor.GetUserId()!);
            if (user == null)
            {
                return Result<string>.Response.NotFound(_localizer["Unable to load user."]);
            }

            // IsAvatarAdded alone decides the outcome. When it is false, the URI is cleared
            // whatever AvatarUri holds. When it is true, AvatarUri is stored as given, even if it
            // is null.
            user.AvatarUri = request.IsAvatarAdded ? request.AvatarUri : null;

            var result = await _userManager.UpdateAsync(user);
            if (!result.Succeeded)
            {
                return Result<string>.Response.AddErrors(result.Errors.ToApplicationResult(), HttpStatusCode.InternalServerError);
            }

            return Result<string>.Response.Ok(_localizer["Your avatar has been updated."]);
        }
    }
}
