/*
 * Reads the signed-in user's editable profile fields for a form. The handler looks up the user by
 * the id that GetUserId takes from the current HTTP context. If no user matches, it returns a
 * localized NotFound. Otherwise it copies email, name, surname and phone number into the response
 * unchanged, nulls included, and returns Ok. Nothing is written back to the user.
 */
using MediatR;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Localization;
using Prirovan.DigitalLabJournal.Application.Common.Extensions;
using Prirovan.DigitalLabJournal.Application.Common.Managers;
using Prirovan.DigitalLabJournal.Application.Common.Models;

namespace Prirovan.DigitalLabJournal.Application.Features.Account.Manage.Queries.GetUser;

public sealed class GetCurrentUserForEditQuery : IRequest<Result<GetCurrentUserForEditResponse>>
{
    public sealed class GetCurrentUserForEditQueryHandler : IRequestHandler<GetCurrentUserForEditQuery, Result<GetCurrentUserForEditResponse>>
    {
        private readonly ApplicationUserManager _userManager;
        private readonly IHttpContextAccessor _httpContextAccessor;
        private readonly IStringLocalizer<GetCurrentUserForEditQueryHandler> _localizer;

        public GetCurrentUserForEditQueryHandler(
            ApplicationUserManager userManager,
            IHttpContextAccessor httpContextAccessor,
            IStringLocalizer<GetCurrentUserForEditQueryHandler> localizer)
        {
            _userManager = userManager;
            _httpContextAccessor = httpContextAccessor;
            _localizer = localizer;
        }

        public async Task<Result<GetCurrentUserForEditResponse>> Handle(GetCurrentUserForEditQuery request, CancellationToken cancellationToken)
        {
            // The ! only silences the compiler's null warning and adds no runtime check, so the id
            // is passed on exactly as GetUserId returns it.
            var user = await _userManager.FindByIdAsync(_httpContextAccessor.GetUserId()!);
            if (user == null)
            {
                return Result<GetCurrentUserForEditResponse>.Response.NotFound(_localizer["Unable to load user."]);
            }

            var response = new GetCurrentUserForEditResponse
            {
                Email = user.Email,
                Name = user.Name,
                Surname = user.Surname,
                PhoneNumber = user.PhoneNumber
            };

            return Result<GetCurrentUserForEditResponse>.Response.Ok(response);
        }
    }
}
