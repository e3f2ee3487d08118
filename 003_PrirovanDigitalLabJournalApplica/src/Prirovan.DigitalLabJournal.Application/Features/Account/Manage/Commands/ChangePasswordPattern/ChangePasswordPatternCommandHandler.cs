/*
 * Replaces the stored pattern hash of the user identified by the current HTTP context. Handle
 * resolves the user id, loads the user, checks the supplied credential through
 * ValidateUserCredential, then writes the new hash and persists it with UpdateAsync. Each failure
 * returns early as a Result: a bad request for a missing id, an unknown user or a failed check,
 * and an internal server error with the store's errors when the update fails. The entity is saved
 * only at the end, so nothing is stored unless every earlier step succeeds.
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

namespace Prirovan.DigitalLabJournal.Application.Features.Account.Manage.Commands.ChangePasswordPattern;
internal sealed class ChangePasswordPatternCommandHandler : IRequestHandler<ChangePasswordPatternCommand, Result<ChangePasswordPatternResponse>>
{
    private readonly ApplicationUserManager _userManager;
    private readonly IHttpContextAccessor _httpContextAccessor;
    private readonly IStringLocalizer<ChangePasswordPatternCommandHandler> _localizer;

    public ChangePasswordPatternCommandHandler(
        ApplicationUserManager userManager,
        IHttpContextAccessor httpContextAccessor,
        IStringLocalizer<ChangePasswordPatternCommandHandler> localizer
    )
    {
        _userManager = userManager;
        _httpContextAccessor = httpContextAccessor;
        _localizer = localizer;
    }

    public async Task<Result<ChangePasswordPatternResponse>> Handle(
        ChangePasswordPatternCommand command,
        CancellationToken cancellationToken
    )
    {
        var id = _httpContextAccessor.GetUserId();

        // A null or empty id from the context stops here before any store lookup.
        if (string.IsNullOrEmpty(id))
        {
            return Result<ChangePasswordPatternResponse>.Response.BadRequest(_localizer["Invalid user ID."]);
        }

        var user = await _userManager.FindByIdAsync(id);
        if (user == null)
        {
            return Result<ChangePasswordPatternResponse>.Response.BadRequest(_localizer["Unable to load user."]);
        }

        if (!ValidateUserCredential(user, command))
        {
            return Result<ChangePasswordPatternResponse>.Response.BadRequest(_localizer["Invalid authentication attempt."]);
        }

        // Only the in-memory entity changes here; the new hash reaches the store through
        // UpdateAsync below.
        user.PasswordPatternHash = _userManager.GetHashedPassword(user, command.PasswordPattern);

        var result = await _userManager.UpdateAsync(user);
        if (!result.Succeeded)
        {
            // Identity errors are converted to application errors and reported with status 500,
            // unlike the 400 used for the earlier failures.
            return Result<ChangePasswordPatternResponse>.Response.AddErrors(result.Errors.ToApplicationResult(), HttpStatusCode.InternalServerError);
        }

        var response = new ChangePasswordPatternResponse
        {
            SuccessMessage = _localizer["Your Pattern has been changed."]
        };

        return Result<ChangePasswordPatternResponse>.Response.Ok(response);
    }

    /// <summary>
    /// Chooses which credential counts as proof. A non-blank current password wins whenever the
    /// user has a password hash, and its result alone decides, with no fallback to the pattern.
    /// Otherwise both the stored pattern hash and the supplied current pattern must be non-blank.
    /// Example: a user with no password hash who sends CurrentPassword "x" and a correct
    /// CurrentPasswordPattern skips the first branch and passes on the pattern.
    /// </summary>
    public bool ValidateUserCredential(DrasalixUser user, ChangePasswordPatternCommand command)
    {
        if (!string.IsNullOrWhiteSpace(command.CurrentPassword) && !string.IsNullOrWhiteSpace(user.PasswordHash))
        {
            var passwordResult = _userManager.PasswordHasher.VerifyHashedPassword(
                user,
                user.PasswordHash,
                command.CurrentPassword
             );

            // Only Success passes; both SuccessRehashNeeded and Failed give false.
            return passwordResult == PasswordVerificationResult.Success;
        }

        if (string.IsNullOrWhiteSpace(user.PasswordPatternHash) || string.IsNullOrWhiteSpace(command.CurrentPasswordPattern))
        {
            return false;
        }

        var patternResult = _userManager.PasswordHasher.VerifyHashedPassword(
            user,
            user.PasswordPatternHash,
            command.CurrentPasswordPattern
         );

        return patternResult == PasswordVerificationResult.Success;
    }
}
