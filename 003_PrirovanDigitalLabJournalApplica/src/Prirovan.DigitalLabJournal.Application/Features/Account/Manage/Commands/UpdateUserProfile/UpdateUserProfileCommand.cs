/*
 * Overwrites the signed-in user's name, surname and phone number with the request values and saves
 * the user. A failed update returns the identity errors as InternalServerError.
 */
using MediatR;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Localization;
using System.Net;
using Prirovan.DigitalLabJournal.Application.Common.Extensions;
using Prirovan.DigitalLabJournal.Application.Common.Managers;
using Prirovan.DigitalLabJournal.Application.Common.Models;

namespace Prirovan.DigitalLabJournal.Application.Features.Account.Manage.Commands.UpdateUserProfile;

public sealed class UpdateUserProfileCommand : IRequest<Result<string>>
{
    public string Name { get; set; }
    public string Surname { get; set; }
    public string PhoneNumber { get; set; }

    public sealed class UpdateUserProfileCommandHandler : IRequestHandler<UpdateUserProfileCommand, Result<string>>
    {
        private readonly ApplicationUserManager _userManager;
        private readonly IHttpContextAccessor _httpContextAccessor;
        private readonly IStringLocalizer<UpdateUserProfileCommandHandler> _localizer;

        public UpdateUserProfileCommandHandler(
            ApplicationUserManager userManager,
            IHttpContextAccessor httpContextAccessor,
            IStringLocalizer<UpdateUserProfileCommandHandler> localizer)
        {
            _userManager = userManager;
            _httpContextAccessor = httpContextAccessor;
            _localizer = localizer;
        }

        public async Task<Result<string>> Handle(UpdateUserProfileCommand request, CancellationToken cancellationToken)
        {
            var user = await _userManager.FindByIdAsync(_httpContextAccessor.GetUserId()!);
            if (user == null)
            {
                return Result<string>.Response.NotFound(_localizer["Unable to load user."]);
            }

            // All three fields are replaced. A null or empty Surname or PhoneNumber clears the
            // stored value.
            user.Name = request.Name;
            user.Surname = request.Surname;
            user.PhoneNumber = request.PhoneNumber;

            var result = await _userManager.UpdateAsync(user);
            if (!result.Succeeded)
            {
                return Result<string>.Response.AddErrors(result.Errors.ToApplicationResult(), HttpStatusCode.InternalServerError);
            }

            return Result<string>.Response.Ok(_localizer["Your profile has been updated."]);
        }
    }
}
