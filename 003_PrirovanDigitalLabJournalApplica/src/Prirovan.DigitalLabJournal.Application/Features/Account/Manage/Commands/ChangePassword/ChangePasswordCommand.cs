/*
 * Changes the signed-in user's password. The handler loads the user, asks the user manager to
 * change from the old password to the new one, and returns any identity errors as BadRequest.
 * After a successful change it clears the user's RequiredChangePassword flag.
 */
using MediatR;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Localization;
using System.Net;
using Prirovan.DigitalLabJournal.Application.Common.Extensions;
using Prirovan.DigitalLabJournal.Application.Common.Managers;
using Prirovan.DigitalLabJournal.Application.Common.Models;

namespace Prirovan.DigitalLabJournal.Application.Features.Account.Manage.Commands.ChangePassword;

public sealed class ChangePasswordCommand : IRequest<Result<string>>
{
    public string OldPassword { get; set; }
    public string NewPassword { get; set; }
    public string ConfirmNewPassword { get; set; }

    public sealed class ChangePasswordCommandHandler : IRequestHandler<ChangePasswordCommand, Result<string>>
    {
        private readonly ApplicationUserManager _userManager;
        private readonly IHttpContextAccessor _httpContextAccessor;
        private readonly IStringLocalizer<ChangePasswordCommandHandler> _localizer;

        public ChangePasswordCommandHandler(
            ApplicationUserManager userManager,
            IHttpContextAccessor httpContextAccessor,
            IStringLocalizer<ChangePasswordCommandHandler> localizer)
        {
            _userManager = userManager;
            _httpContextAccessor = httpContextAccessor;
            _localizer = localizer;
        }

        public async Task<Result<string>> Handle(ChangePasswordCommand request, CancellationToken cancellationToken)
        {
            var user = await _userManager.FindByIdAsync(_httpContextAccessor.GetUserId()!);
            if (user == null)
            {
                return Result<string>.Response.NotFound(_localizer["Unable to load user."]);
            }

            // The user manager decides whether the old password is correct and whether the new one
            // meets its rules. Its errors are converted by ToApplicationResult.
            var result = await _userManager.ChangePasswordAsync(user, request.OldPassword, request.NewPassword);
            if (!result.Succeeded)
            {
                return Result<string>.Response.AddErrors(result.Errors.ToApplicationResult(), HttpStatusCode.BadRequest);
            }

            // The extra update runs only when the flag is set, so an ordinary password change
            // writes nothing more.
            if (user.RequiredChangePassword)
            {
                user.RequiredChangePassword = false;
                await _userManager.UpdateAsync(user);
            }

            return Result<string>.Response.Ok(_localizer["Your password has been changed."]);
        }
    }
}
