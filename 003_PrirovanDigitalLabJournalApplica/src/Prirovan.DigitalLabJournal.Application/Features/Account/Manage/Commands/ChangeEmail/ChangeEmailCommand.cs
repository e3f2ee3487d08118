/*
 * Starts an e-mail change for the signed-in user. The handler loads the user from the request's
 * user id and returns early when the new address equals the current one. It rejects an address
 * that already belongs to an account, and otherwise creates a change-email token for the new
 * address. The token goes into a confirmation link that is e-mailed to the new address. The
 * address itself changes later in ConfirmEmailChangeCommand, which takes the userId, email and
 * code values from that link.
 */
using MediatR;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.WebUtilities;
using Microsoft.Extensions.Localization;
using System.Net;
using System.Text;
using Prirovan.DigitalLabJournal.Application.Common.Contracts;
using Prirovan.DigitalLabJournal.Application.Common.Extensions;
using Prirovan.DigitalLabJournal.Application.Common.Managers;
using Prirovan.DigitalLabJournal.Application.Common.Models;
using Prirovan.DigitalLabJournal.Application.Common.Models.Email;

namespace Prirovan.DigitalLabJournal.Application.Features.Account.Manage.Commands.ChangeEmail;

public sealed class ChangeEmailCommand : IRequest<Result<ChangeEmailResponse>>
{
    public string NewEmail { get; set; }

    public sealed class ChangeEmailCommandHandler : IRequestHandler<ChangeEmailCommand, Result<ChangeEmailResponse>>
    {
        private readonly ApplicationUserManager _userManager;
        private readonly IEmailService _emailService;
        private readonly IHttpContextAccessor _httpContextAccessor;
        private readonly IStringLocalizer<ChangeEmailCommandHandler> _localizer;

        public ChangeEmailCommandHandler(
            ApplicationUserManager userManager,
            IEmailService emailService,
            IHttpContextAccessor httpContextAccessor,
            IStringLocalizer<ChangeEmailCommandHandler> localizer)
        {
            _userManager = userManager;
            _emailService = emailService;
            _httpContextAccessor = httpContextAccessor;
            _localizer = localizer;
        }

        public async Task<Result<ChangeEmailResponse>> Handle(ChangeEmailCommand request, CancellationToken cancellationToken)
        {
            // The user id comes from the current HTTP context. A missing user gives NotFound
            // instead of an exception.
            var user = await _userManager.FindByIdAsync(_httpContextAccessor.GetUserId()!);
            if (user == null)
            {
                return Result<ChangeEmailResponse>.Response.NotFound(_localizer["Unable to load user."]);
            }

            // The comparison ignores case, so an address that differs from the current one only in
            // letter case counts as unchanged. The user's own address therefore never reaches the
            // "already taken" check below.
            if (string.Equals(request.NewEmail, user.Email, StringComparison.OrdinalIgnoreCase))
            {
                return Result<ChangeEmailResponse>.Response.Ok(new ChangeEmailResponse
                {
                    EmailUnchanged = true,
                    SuccessMessage = _localizer["Your email is unchanged."]
                });
            }

            // Any account found with this address blocks the change. The error is keyed by the
            // NewEmail property name so the client can show it next to that field.
            if (await _userManager.FindByEmailAsync(request.NewEmail) != null)
            {
                return Result<ChangeEmailResponse>.Response.AddErrors(
                    new Dictionary<string, string> { [nameof(NewEmail)] = _localizer["Email '{0}' is already taken.", request.NewEmail] },
                    HttpStatusCode.BadRequest);
            }

            // The token is UTF-8 encoded and then Base64Url encoded so it can travel in a query
            // string. ConfirmEmailChangeCommand reverses both steps in the opposite order.
            var code = WebEncoders.Base64UrlEncode(Encoding.UTF8.GetBytes(await _userManager.GenerateChangeEmailTokenAsync(user, request.NewEmail)));
            var httpRequest = _httpContextAccessor.HttpContext!.Request;
            // The link is built from the current request's scheme, host and path base.
            // AddQueryString URL-encodes userId, email and code.
            var link = QueryHelpers.AddQueryString($"{httpRequest.Scheme}://{httpRequest.Host}{httpRequest.PathBase}/account/manage/ConfirmEmailChange",
                new Dictionary<string, string?> { ["userId"] = user.Id.ToString(), ["email"] = request.NewEmail, ["code"] = code });

            var sent = await _emailService.SendEmailAsync(
                new DefaultTemplateEmailModel
                {
                    Subject = _localizer["Confirm your email"],
                    MessageBody = _localizer["Please confirm your new email address by opening this link: {0}", link]
                },
                [new EmailAddress { Address = request.NewEmail }]);
            // When sending fails, the handler returns a server error and the response carries no
            // link.
            if (!sent)
            {
                return Result<ChangeEmailResponse>.Response.ServerError(_localizer["The confirmation email could not be sent."]);
            }

            // EmailConfirmationUrl stays unset, and DisplayConfirmAccountLink is false.
            // RequireConfirmedAccount is copied from the user manager's sign-in options.
            var response = new ChangeEmailResponse
            {
                RequireConfirmedAccount = _userManager.Options.SignIn.RequireConfirmedAccount,
                DisplayConfirmAccountLink = false,
                SuccessMessage = _localizer["Confirmation link to change email sent. Please check your email."]
            };

            return Result<ChangeEmailResponse>.Response.Ok(response);
        }
    }
}
