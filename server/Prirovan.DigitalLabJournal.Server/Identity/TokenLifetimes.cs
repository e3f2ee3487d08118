/*
 * Picks the access and refresh token lifetimes: values from the stored token settings, in minutes,
 * override the JwtOptions defaults one by one.
 */
using Microsoft.EntityFrameworkCore;
using Prirovan.DigitalLabJournal.Server.Persistence;

namespace Prirovan.DigitalLabJournal.Server.Identity;

internal static class TokenLifetimes
{
    /// <summary>The lifetimes from the token settings (minutes) where set, else the server's defaults.</summary>
    public static async Task<(TimeSpan Access, TimeSpan Refresh)> GetTokenLifetimesAsync(this ApplicationDbContext db, JwtOptions options)
    {
        // Takes the first settings row; with no row, both defaults apply. Example: an access value
        // of 30 and no refresh value give 30 minutes and 7 days.
        var settings = await db.TokenSettings.AsNoTracking().FirstOrDefaultAsync();

        return (settings?.AccessTokenTimeSpan is { } access ? TimeSpan.FromMinutes(access) : options.AccessTokenLifetime,
            settings?.RefreshTokenTimeSpan is { } refresh ? TimeSpan.FromMinutes(refresh) : options.RefreshTokenLifetime);
    }
}
