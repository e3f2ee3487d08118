/*
 * Holds the "Jwt" settings (the HMAC signing key, issuer, audience and default token lifetimes)
 * and turns them into token validation parameters.
 */
using System.Text;
using Microsoft.IdentityModel.Tokens;

namespace Prirovan.DigitalLabJournal.Server.Identity;

public sealed class JwtOptions
{
    public const string SectionName = "Jwt";

    public string Key { get; set; } = string.Empty;
    public string Issuer { get; set; } = string.Empty;
    public string Audience { get; set; } = string.Empty;
    public TimeSpan AccessTokenLifetime { get; set; } = TimeSpan.FromMinutes(15);
    public TimeSpan RefreshTokenLifetime { get; set; } = TimeSpan.FromDays(7);

    /// <summary>
    /// A new key is built from the UTF-8 bytes of Key on each read.
    /// </summary>
    public SymmetricSecurityKey SigningKey => new(Encoding.UTF8.GetBytes(Key));

    /// <summary>
    /// Passing validateLifetime false lets an expired token still be read. A zero ClockSkew rejects
    /// a token right at its expiry, with no grace period.
    /// </summary>
    public TokenValidationParameters CreateValidationParameters(bool validateLifetime = true) => new()
    {
        ValidIssuer = Issuer,
        ValidAudience = Audience,
        IssuerSigningKey = SigningKey,
        ValidateLifetime = validateLifetime,
        ClockSkew = TimeSpan.Zero
    };
}
