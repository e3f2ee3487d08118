/*
 * Completes an e-mail change from the link that ChangeEmailCommand sends. It rejects links with a
 * missing part or a non-Guid user id, then loads the user. It reverses the Base64Url encoding of
 * the code and applies the e-mail change with that token. After that it sets the user name to the
 * new e-mail. Identity errors from the e-mail step are BadRequest, while errors from the user name
 * step are InternalServerError.
 */
using MediatR;
using Microsoft.AspNetCore.WebUtilities;
using Microsoft.Extensions.Localization;
using System.Net;
using System.Text;
using Prirovan.DigitalLabJournal.Application.Common.Extensions;
using Prirovan.DigitalLabJournal.Application.Common.Managers;
using Prirovan.DigitalLabJournal.Application.Common.Models;

namespace Prirovan.DigitalLabJournal.Application.Features.Account.Manage.Commands.ConfirmEmailChange;

public sealed class ConfirmEmailChangeCommand : IRequest<Result<string>>
{
    public string UserId { get; set; }
    public string Email { get; set; }
    public string Code { get; set; }

    public sealed class ConfirmEmailChangeCommandHandler : IRequestHandler<ConfirmEmailChangeCommand, Result<string>>
    {
        private readonly ApplicationUserManager _userManager;
        private readonly IStringLocalizer<ConfirmEmailChangeCommandHandler> _localizer;

        public ConfirmEmailChangeCommandHandler(
            ApplicationUserManager userManager,
            IStringLocalizer<ConfirmEmailChangeCommandHandler> localizer)
        {
            _userManager = userManager;
            _localizer = localizer;
        }

        public async Task<Result<string>> Handle(ConfirmEmailChangeCommand request, CancellationToken cancellationToken)
        {
            // All three link values must be non-blank, and UserId must parse as a Guid, before any
            // lookup runs.
            if (string.IsNullOrWhiteSpace(request.UserId) || string.IsNullOrWhiteSpace(request.Email) || string.IsNullOrWhiteSpace(request.Code)
                || !Guid.TryParse(request.UserId, out _))
            {
                return Result<string>.Response.BadRequest(_localizer["Invalid email change link."]);
            }

            var user = await _userManager.FindByIdAsync(request.UserId);
            if (user == null)
            {
                return Result<string>.Response.NotFound(_localizer["Unable to load user."]);
            }

            // This reverses ChangeEmailCommand's encoding: Base64Url decode first, then UTF-8 back
            // to the token string.
            var code = Encoding.UTF8.GetString(WebEncoders.Base64UrlDecode(request.Code));
            var result = await _userManager.ChangeEmailAsync(user, request.Email, code);
            if (!result.Succeeded)
            {
                return Result<string>.Response.AddErrors(result.Errors.ToApplicationResult(), HttpStatusCode.BadRequest);
            }

            // The e-mail is the user name too.
            result = await _userManager.SetUserNameAsync(user, request.Email);
            if (!result.Succeeded)
            {
                // The e-mail step has already succeeded at this point. A failure here is therefore
                // reported as a server error rather than as bad input.
                return Result<string>.Response.AddErrors(result.Errors.ToApplicationResult(), HttpStatusCode.InternalServerError);
            }

            return Result<string>.Response.Ok(_localizer["Thank you for confirming your email change."]);
        }
    }
}
