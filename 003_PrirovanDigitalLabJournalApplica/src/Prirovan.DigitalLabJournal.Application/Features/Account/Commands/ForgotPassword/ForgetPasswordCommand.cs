/*
 * Handles a forgot-password request through MediatR. The handler looks the user up by email and
 * asks the user manager to send a reset message only when the account exists, its email is
 * confirmed and it has a password set. Every path returns an Ok result with the same localized
 * success message, so the reply does not show whether the address matched a usable account. Only
 * the sending path sets DisplayConfirmPasswordLink.
 */
using MediatR;
using Microsoft.Extensions.Localization;
using Prirovan.DigitalLabJournal.Application.Common.Managers;
using Prirovan.DigitalLabJournal.Application.Common.Models;
using Prirovan.DigitalLabJournal.Application.Entities.Identity;

namespace Prirovan.DigitalLabJournal.Application.Features.Account.Commands.ForgotPassword;

public sealed class ForgetPasswordCommand : IRequest<Result<ForgetPasswordResponse>>
{
    public string Email { get; set; }

    public sealed class ForgotPasswordCommandHandler : IRequestHandler<ForgetPasswordCommand, Result<ForgetPasswordResponse>>
    {
        private readonly ApplicationUserManager _userManager;
        private readonly IStringLocalizer<ForgotPasswordCommandHandler> _localizer;

        public ForgotPasswordCommandHandler(
            ApplicationUserManager userManager,
            IStringLocalizer<ForgotPasswordCommandHandler> localizer)
        {
            _userManager = userManager;
            _localizer = localizer;
        }

        public async Task<Result<ForgetPasswordResponse>> Handle(ForgetPasswordCommand request, CancellationToken cancellationToken)
        {
            var user = await _userManager.FindByEmailAsync(request.Email);
            // An unknown email still gets Ok and the shared message instead of a not-found result.
            if (user == null)
            {
                return Result<ForgetPasswordResponse>.Response.Ok(new ForgetPasswordResponse()
                {
                    Code = null,
                    SuccessMessage = _localizer["Password reset link was sent. Please check your email."],
                });
            }

            var isHasPassword = await _userManager.HasPasswordAsync(user);

            // Accounts with an unconfirmed email or no local password get no reset message but
            // receive the same reply as the sending path.
            if (user == null || (user.EmailConfirmed == false) || !isHasPassword)
            {
                return Result<ForgetPasswordResponse>.Response.Ok(new ForgetPasswordResponse()
                {
                    Code = null,
                    SuccessMessage = _localizer["Password reset link was sent. Please check your email."],
                });
            }

            await _userManager.SendResetPasswordAsync(user);

            // Code stays null here as well, and only this branch turns on the confirm-password
            // link flag.
            var response = new ForgetPasswordResponse
            {
                Code = null,
                DisplayConfirmPasswordLink = true,
                SuccessMessage = _localizer["Password reset link was sent. Please check your email."],
            };

            return Result<ForgetPasswordResponse>.Response.Ok(response);
        }
    }
}
