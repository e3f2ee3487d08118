/*
 * Replaces the permission set of one user. The handler loads the user with claims and role links
 * and rejects missing or static users. It then passes the selected permission IDs to
 * ApplicationUserManager.AddOrRemovePermissionsForUserAsync and saves the user with UpdateAsync.
 * Only the UpdateAsync outcome decides between the error result and the success result.
 */
using System.Net;

using MediatR;

using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Localization;

using Prirovan.DigitalLabJournal.Application.Common.Extensions;
using Prirovan.DigitalLabJournal.Application.Common.Managers;
using Prirovan.DigitalLabJournal.Application.Common.Models;
using Prirovan.DigitalLabJournal.Application.Entities.Identity;

namespace Prirovan.DigitalLabJournal.Application.Features.Identity.Users.Commands.GrantOrRevokeUserPermissions;

    public sealed class GrantOrRevokeUserPermissionsCommand : IRequest<Result<string>>
    {
        public string UserId { get; set; }
        /// <summary>
        /// Permission IDs chosen for the user; the handler forwards this list unchanged to the
        /// manager.
        /// </summary>
        public IReadOnlyList<Guid> SelectedPermissionIds { get; set; }
    public sealed class GrantOrRevokeUserPermissionsCommandHandler : IRequestHandler<GrantOrRevokeUserPermissionsCommand, Result<string>>
    {
        private readonly ApplicationUserManager _userManager;
        private readonly IStringLocalizer<GrantOrRevokeUserPermissionsCommandHandler> _localizer;

        public GrantOrRevokeUserPermissionsCommandHandler(ApplicationUserManager userManager, IStringLocalizer<GrantOrRevokeUserPermissionsCommandHandler> localizer)
        {
            _userManager = userManager;
            _localizer = localizer;
        }

        public async Task<Result<string>> Handle(GrantOrRevokeUserPermissionsCommand request, CancellationToken cancellationToken)
        {
            // Claims and UserRoles are eagerly loaded, so the tracked user already holds them when
            // the permission step runs. The key is matched through its string form, so UserId is
            // compared as text rather than parsed.
            var user = await _userManager.Users
                .Include(u => u.Claims)
                .Include(u => u.UserRoles)
                .Where(u => u.Id.ToString() == request.UserId)
                .FirstOrDefaultAsync(cancellationToken);

            if (user == null)
            {
                return Result<string>.Response.NotFound(_localizer["Unable to load user."]);
            }

            if (user.IsStatic)
            {
                return Result<string>.Response.NotFound(_localizer["Unable to update static user."]);
            }

            // The permission change must come before UpdateAsync, which persists whatever state
            // this call leaves on the user.
            await _userManager.AddOrRemovePermissionsForUserAsync(request.SelectedPermissionIds, user);

            var result = await _userManager.UpdateAsync(user);

            if (!result.Succeeded)
            {
                return Result<string>.Response.AddErrors(result.Errors.ToApplicationResult(), HttpStatusCode.InternalServerError);
            }

            return Result<string>.Response.Ok(_localizer["User permissions have been updated successfully."]);
        }
    }
    }
