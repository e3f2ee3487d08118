/*
 * HasPermission looks for a claim of type permissions with the given value. GetClaimValue returns
 * the value of the first matching claim, or null when there is none.
 */
using System.Security.Claims;

namespace Prirovan.DigitalLabJournal.Client.Extensions;

public static class ClaimsPrincipalExtensions
{
    public static bool HasPermission(this ClaimsPrincipal user, string permission) =>
        user.HasClaim("permissions", permission);

    public static string? GetClaimValue(this ClaimsPrincipal user, string claimType) =>
        user.FindFirst(claimType)?.Value;
}
