/*
 * Confirms a user's email from a user name and a Base64Url-encoded confirmation code. The handler
 * finds the user, decodes the code to its UTF-8 text and passes it to the user manager for
 * confirmation, returning localized messages wrapped in Result.
 */
using MediatR;
using Microsoft.AspNetCore.WebUtilities;
using Microsoft.Extensions.Localization;
using System.Net;
using System.Text;
using Prirovan.DigitalLabJournal.Application.Common.Extensions;
using Prirovan.DigitalLabJournal.Application.Common.Managers;
using Prirovan.DigitalLabJournal.Application.Common.Models;

namespace Prirovan.DigitalLabJournal.Application.Features.Account.Commands.ConfirmEmail;

public sealed class ConfirmEmailCommand : IRequest<Result<string>>
{
    public string UserName { get; set; }
    public string Code { get; set; }

    public sealed class ConfirmEmailCommandHandler : IRequestHandler<ConfirmEmailCommand, Result<string>>
    {
        private readonly ApplicationUserManager _userManager;
        private readonly IStringLocalizer<ConfirmEmailCommandHandler> _localizer;

        public ConfirmEmailCommandHandler(
            ApplicationUserManager userManager,
            IStringLocalizer<ConfirmEmailCommandHandler> localizer)
        {
            _userManager = userManager;
            _localizer = localizer;
        }

        public async Task<Result<string>> Handle(ConfirmEmailCommand request, CancellationToken cancellationToken)
        {
            // A blank name gets a BadRequest before any user lookup.
            if (string.IsNullOrWhiteSpace(request.UserName))
            {
                return Result<string>.Response.BadRequest(_localizer["Invalid user name."]);
            }

            var user = await _userManager.FindByNameAsync(request.UserName);
            if (user == null)
            {
                // An unknown user name gets the same success message as a real confirmation, so
                // the response does not show whether the account exists.
                return Result<string>.Response.Ok(_localizer["User email has been confirmed successfully."]);
            }

            // The code arrives Base64Url-encoded and is decoded to the raw token text before use;
            // the decoded value overwrites the request's Code property.
            request.Code = Encoding.UTF8.GetString(WebEncoders.Base64UrlDecode(request.Code));

            var result = await _userManager.ConfirmEmailAsync(user, request.Code);

            if (!result.Succeeded)
            {
                // Identity errors are converted to the application's error form and reported with
                // status 500.
                return Result<string>.Response.AddErrors(result.Errors.ToApplicationResult(), HttpStatusCode.InternalServerError);
            }

            var response = _localizer["User email has been confirmed successfully."];
            return Result<string>.Response.Ok(response);
        }
    }
}
