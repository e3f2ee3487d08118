using System.Net;
using MediatR;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Localization;
using Prirovan.DigitalLabJournal.Application.Common.Extensions;
using Prirovan.DigitalLabJournal.Application.Common.Managers;
using Prirovan.DigitalLabJournal.Application.Common.Models;
using Prirovan.DigitalLabJournal.Application.Services;

namespace Prirovan.DigitalLabJournal.Application.Features.Identity.Users.Commands.UpdateUser;

/// <summary>Updates the profile, the roles and (when asked) the password, PIN and pattern; refused when the user changed meanwhile.</summary>
internal sealed class UpdateUserCommandHandler : IRequestHandler<UpdateUserCommand, Result<string>>
{
    private readonly ApplicationUserManager _userManager;
    private readonly PasswordGeneratorService _passwordGenerator;
    private readonly IStringLocalizer<UpdateUserCommandHandler> _localizer;

    public UpdateUserCommandHandler(
        ApplicationUserManager userManager,
        PasswordGeneratorService passwordGenerator,
        IStringLocalizer<UpdateUserCommandHandler> localizer)
    {
        _userManager = userManager;
        _passwordGenerator = passwordGenerator;
        _localizer = localizer;
    }

    public async Task<Result<string>> Handle(UpdateUserCommand request, CancellationToken cancellationToken)
    {
        // An Id that can't be parsed becomes Guid.Empty, which leads to NotFound unless a user has
        // that id.
        var userId = Guid.TryParse(request.Id, out var id) ? id : Guid.Empty;
        // UserRoles is loaded so the removals below act on the tracked role rows.
        var user = await _userManager.Users
            .Include(u => u.UserRoles)
            .FirstOrDefaultAsync(u => u.Id == userId, cancellationToken);

        if (user == null)
        {
            return Result<string>.Response.NotFound(_localizer["Unable to load user."]);
        }

        // Static users are refused before anything is changed.
        if (user.IsStatic)
        {
            return Result<string>.Response.BadRequest(_localizer["Unable to update static user."]);
        }

        // The request must carry the stamp it read. Any change saved since then makes the stamps
        // differ and the update is refused.
        if (user.ConcurrencyStamp != request.ConcurrencyStamp)
        {
            return Result<string>.Response.BadRequest(_localizer["The user has been changed meanwhile. Please reload it."]);
        }

        // A blank Email leaves both fields as they were. Otherwise the user name follows the
        // email, as it does when a user is created.
        if (!string.IsNullOrWhiteSpace(request.Email))
        {
            user.Email = request.Email;
            user.UserName = request.Email;
        }

        // These fields are always overwritten, with null when the request leaves them unset.
        user.Name = request.Name;
        user.Surname = request.Surname;
        user.PhoneNumber = request.PhoneNumber;
        user.AvatarUri = request.AvatarUri;
        user.IsSuperAdmin = request.IsSuperAdmin;
        user.IsSuspended = request.IsSuspended;
        user.DepartmentId = request.DepartmentId;

        // A null role list removes every role.
        var roleIds = (request.AssignedRoleIds ?? []).ToList();
        // ToList takes a snapshot first, because removing from UserRoles while enumerating it
        // would throw.
        foreach (var userRole in user.UserRoles.Where(r => !roleIds.Contains(r.RoleId.ToString())).ToList())
        {
            user.UserRoles.Remove(userRole);
        }

        // Only ids that are not already assigned are passed, with an empty third list.
        _userManager.AssignRolesToUser(roleIds.Except(user.UserRoles.Select(r => r.RoleId.ToString())).ToList(), user, []);

        // The PIN and pattern change only when their flags are set. Without the flags the stored
        // hashes stay as they are.
        if (request.SetPasswordPin)
        {
            user.PasswordPinHash = _userManager.GetHashedPassword(user, request.PasswordPin);
        }

        if (request.SetPasswordPattern)
        {
            user.PasswordPatternHash = _userManager.GetHashedPassword(user, request.PasswordPattern);
        }

        // The profile is saved first. A later password failure still returns a 500, but the
        // profile changes remain saved.
        var result = await _userManager.UpdateAsync(user);
        if (result.Succeeded && request.SetPassword)
        {
            var password = request.SetRandomPassword ? _passwordGenerator.GenerateRandomPassword() : request.Password!;
            // Every validator runs before RemovePasswordAsync, so an invalid password never
            // removes the old one. The loop stops at the first failure.
            foreach (var validator in _userManager.PasswordValidators)
            {
                result = await validator.ValidateAsync(_userManager, user, password);
                if (!result.Succeeded)
                {
                    break;
                }
            }

            // Each step runs only if the one before succeeded. Otherwise the earlier result is
            // carried through to the check below.
            result = result.Succeeded ? await _userManager.RemovePasswordAsync(user) : result;
            result = result.Succeeded ? await _userManager.AddPasswordAsync(user, password) : result;

            // The mail carries the new password in plain form and is sent only after it has been
            // stored.
            if (result.Succeeded && request.MustSendActivationEmail)
            {
                await _userManager.SendActivationEmailForAdminCreatedUserAsync(user, password);
            }
        }

        if (!result.Succeeded)
        {
            return Result<string>.Response.AddErrors(result.Errors.ToApplicationResult(), HttpStatusCode.InternalServerError);
        }

        return Result<string>.Response.Ok(_localizer["User has been updated successfully."]);
    }
}
