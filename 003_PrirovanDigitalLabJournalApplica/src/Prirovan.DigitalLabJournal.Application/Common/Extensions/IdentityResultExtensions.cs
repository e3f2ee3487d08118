/*
 * Converts ASP.NET Core Identity failures into the string-to-string error dictionaries used as
 * application results.
 */
using Microsoft.AspNetCore.Identity;
using Microsoft.Extensions.Localization;

namespace Prirovan.DigitalLabJournal.Application.Common.Extensions;

public static class IdentityResultExtensions
{
    public static Dictionary<string, string> ToApplicationResult(this IEnumerable<IdentityError> errors)
    {
        var result = new Dictionary<string, string>();
        foreach (var error in errors)
        {
            // Entries are keyed by error code, so a repeated code keeps only its last description.
            result[error.Code] = error.Description;
        }

        return result;
    }

    public static Dictionary<string, string> ToApplicationResult(this SignInResult signInResult, IStringLocalizer localizer)
    {
        // Lockout is checked before not-allowed. Any other result, including a successful one,
        // maps to an empty key with the generic invalid-login message.
        var (key, message) = signInResult switch
        {
            { IsLockedOut: true } => (nameof(SignInResult.IsLockedOut), localizer["User account is locked out."]),
            { IsNotAllowed: true } => (nameof(SignInResult.IsNotAllowed), localizer["User is not allowed to sign in."]),
            _ => (string.Empty, localizer["Invalid login attempt."])
        };

        return new Dictionary<string, string> { [key] = message };
    }
}
