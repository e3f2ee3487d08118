/*
 * Reads the current user's id from the NameIdentifier claim of the HTTP context; it is null when
 * there is no context or no such claim.
 */
using System.Security.Claims;
using Microsoft.AspNetCore.Http;

namespace Prirovan.DigitalLabJournal.Application.Common.Extensions;

public static class HttpContextAccessorExtensions
{
    public static string? GetUserId(this IHttpContextAccessor httpContextAccessor) =>
        httpContextAccessor.HttpContext?.User.FindFirst(ClaimTypes.NameIdentifier)?.Value;

    /// <summary>
    /// Throws when the claim is missing or is not a GUID, because the id is forced into Guid.Parse
    /// even when it is null.
    /// </summary>
    public static Guid GetUserIdAsGuid(this IHttpContextAccessor httpContextAccessor) =>
        Guid.Parse(httpContextAccessor.GetUserId()!);
}
