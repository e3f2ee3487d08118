/*
 * Deletes one identity user by ID as a MediatR request. The handler loads the user through
 * ApplicationUserManager, refuses missing or static users, then deletes and wraps the outcome in a
 * Result<string> with a localized message. Identity errors from the delete become an
 * InternalServerError result rather than being thrown.
 */
using MediatR;

using Microsoft.Extensions.Localization;

using Prirovan.DigitalLabJournal.Application.Common.Extensions;
using Prirovan.DigitalLabJournal.Application.Common.Managers;
using Prirovan.DigitalLabJournal.Application.Common.Models;

namespace Prirovan.DigitalLabJournal.Application.Features.Identity.Users.Commands.DeleteUser;

    public sealed class DeleteUserCommand : IRequest<Result<string>>
    {
        public string Id { get; set; }
    public sealed class DeleteUserCommandHandler : IRequestHandler<DeleteUserCommand, Result<string>>
    {
        private readonly ApplicationUserManager _userManager;
        private readonly IStringLocalizer<DeleteUserCommandHandler> _localizer;

        public DeleteUserCommandHandler(ApplicationUserManager userManager, IStringLocalizer<DeleteUserCommandHandler> localizer)
        {
            _userManager = userManager;
            _localizer = localizer;
        }

        public async Task<Result<string>> Handle(DeleteUserCommand request, CancellationToken cancellationToken)
        {
            // The lookup runs before any other check, so an unknown ID ends here with NotFound and
            // nothing is deleted.
            var user = await _userManager.FindByIdAsync(request.Id);

            if (user == null)
            {
                return Result<string>.Response.NotFound(_localizer["Unable to load user."]);
            }

            // Static users are protected: the ServerError result is returned before DeleteAsync is
            // reached.
            if (user.IsStatic)
            {
                return Result<string>.Response.ServerError(_localizer["Unable to delete static user."]);
            }

            var result = await _userManager.DeleteAsync(user);

            if (!result.Succeeded)
            {
                return Result<string>.Response.AddErrors(result.Errors.ToApplicationResult(), System.Net.HttpStatusCode.InternalServerError);
            }

            return Result<string>.Response.Ok(_localizer["User has been deleted successfully."]);
        }
    }
    }
