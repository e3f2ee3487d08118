/*
 * Replaces the stored PIN hash of the user identified by the current HTTP context, in the same
 * steps as the pattern change. Handle gets the user id, loads the user, runs
 * ValidateUserCredential, hashes the new PIN onto the entity and saves it with UpdateAsync. A
 * missing id, an unknown user or a rejected credential returns a bad request, and a failed update
 * returns status 500 with the store's errors, so the stored PIN changes only when every step
 * succeeds.
 */
using MediatR;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Identity;
using Microsoft.Extensions.Localization;
using System.Net;
using Prirovan.DigitalLabJournal.Application.Common.Extensions;
using Prirovan.DigitalLabJournal.Application.Common.Managers;
using Prirovan.DigitalLabJournal.Application.Common.Models;
using Prirovan.DigitalLabJournal.Application.Entities.Identity;

namespace Prirovan.DigitalLabJournal.Application.Features.Account.Manage.Commands.ChangePasswordPin;
internal sealed class ChangePasswordPinCommandHandler : IRequestHandler<ChangePasswordPinCommand, Result<ChangePasswordPinResponse>>
{
    private readonly ApplicationUserManager _userManager;
    private readonly IHttpContextAccessor _httpContextAccessor;
    private readonly IStringLocalizer<ChangePasswordPinCommandHandler> _localizer;

    public ChangePasswordPinCommandHandler(
        ApplicationUserManager userManager,
        IHttpContextAccessor httpContextAccessor,
        IStringLocalizer<ChangePasswordPinCommandHandler> localizer
    )
    {
        _userManager = userManager;
        _httpContextAccessor = httpContextAccessor;
        _localizer = localizer;
    }

    public async Task<Result<ChangePasswordPinResponse>> Handle(
        ChangePasswordPinCommand command,
        CancellationToken cancellationToken
    )
    {
        var id = _httpContextAccessor.GetUserId();

        if (string.IsNullOrEmpty(id))
        {
            return Result<ChangePasswordPinResponse>.Response.BadRequest(_localizer["Invalid user ID."]);
        }

        var user = await _userManager.FindByIdAsync(id);
        if (user == null)
        {
            return Result<ChangePasswordPinResponse>.Response.BadRequest(_localizer["Unable to load user."]);
        }

        if (!ValidateUserCredential(user, command))
        {
            return Result<ChangePasswordPinResponse>.Response.BadRequest(_localizer["Invalid authentication attempt."]);
        }

        // The hash is set only on the loaded entity; UpdateAsync below is what persists it.
        user.PasswordPinHash = _userManager.GetHashedPassword(user, command.PasswordPin);

        var result = await _userManager.UpdateAsync(user);
        if (!result.Succeeded)
        {
            // Store errors are mapped to application errors and sent with status 500.
            return Result<ChangePasswordPinResponse>.Response.AddErrors(result.Errors.ToApplicationResult(), HttpStatusCode.InternalServerError);
        }

        var response = new ChangePasswordPinResponse
        {
            SuccessMessage = _localizer["Your Pin code has been changed."]
        };

        return Result<ChangePasswordPinResponse>.Response.Ok(response);
    }

    /// <summary>
    /// Accepts either credential. When a current password is given and the user has a password
    /// hash, that check alone decides, and a wrong password is not retried against the PIN.
    /// Otherwise the user must have a PIN hash and the request must carry a non-blank current PIN.
    /// Example: a blank CurrentPassword with a correct CurrentPasswordPin passes through the second
    /// branch.
    /// </summary>
    public bool ValidateUserCredential(DrasalixUser user, ChangePasswordPinCommand command)
    {
        if (!string.IsNullOrWhiteSpace(command.CurrentPassword) && !string.IsNullOrWhiteSpace(user.PasswordHash))
        {
            var passwordResult = _userManager.PasswordHasher.VerifyHashedPassword(
                user,
                user.PasswordHash,
                command.CurrentPassword
             );

            // SuccessRehashNeeded counts as a failure here, because only Success is accepted.
            return passwordResult == PasswordVerificationResult.Success;
        }

        if (string.IsNullOrWhiteSpace(user.PasswordPinHash) || string.IsNullOrWhiteSpace(command.CurrentPasswordPin))
        {
            return false;
        }

        var pinResult = _userManager.PasswordHasher.VerifyHashedPassword(
            user,
            user.PasswordPinHash,
            command.CurrentPasswordPin
         );

        return pinResult == PasswordVerificationResult.Success;
    }
}
