/*
 * Builds signed access tokens from a user's identity, roles and permissions, makes random refresh
 * tokens, and reads back the claims of an expired access token. Roles and permission names come
 * from the Identity tables through the same context. The access lifetime comes from
 * TokenLifetimes, and signing and validation both use JwtOptions.
 */
using System.Security.Claims;
using System.Security.Cryptography;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Options;
using Microsoft.IdentityModel.JsonWebTokens;
using Microsoft.IdentityModel.Tokens;
using Prirovan.DigitalLabJournal.Application.Common.Contracts.Infrastructure.DateAndTime;
using Prirovan.DigitalLabJournal.Application.Common.Contracts.Infrastructure.Identity;
using Prirovan.DigitalLabJournal.Application.Common.Managers;
using Prirovan.DigitalLabJournal.Application.Entities.Identity;
using Prirovan.DigitalLabJournal.CrossCutting.Enums;
using Prirovan.DigitalLabJournal.Server.Persistence;

namespace Prirovan.DigitalLabJournal.Server.Identity;

/// <summary>Issues the access tokens: short claim names the client reads, one "permissions" claim per permission of the user's roles and the user.</summary>
internal sealed class TokenGeneratorService(ApplicationDbContext db, IOptions<JwtOptions> options, IDateTimeOffsetProvider dateTimeOffsetProvider) : ITokenGeneratorService
{
    private readonly JwtOptions _options = options.Value;

    public async Task<string> GenerateAccessTokenAsync(DrasalixUser user, bool hasPassword = true)
    {
        // A deferred query, used as a subquery for the role names below.
        var roleIds = db.UserRoles.Where(ur => ur.UserId == user.Id).Select(ur => ur.RoleId);
        var roleNames = await db.Roles.Where(r => roleIds.Contains(r.Id)).Select(r => r.Name!).ToListAsync();
        var permissions = await PermissionService.UserPermissionNames(db, user.Id).ToListAsync();

        // The FullName and MustChangePassword claims use the plain names that nameof gives, which
        // the client reads. A missing user name or email becomes an empty claim value.
        var claims = new List<Claim>
        {
            new(JwtRegisteredClaimNames.NameId, user.Id.ToString()),
            new(JwtRegisteredClaimNames.UniqueName, user.UserName ?? string.Empty),
            new(JwtRegisteredClaimNames.Email, user.Email ?? string.Empty),
            new(nameof(user.FullName), user.FullName),
            new(nameof(DRASALIXClaimTypes.MustChangePassword), user.RequiredChangePassword.ToString())
        };
        // Department and avatar claims are left out when the user has none.
        if (user.DepartmentId is not null)
        {
            claims.Add(new Claim(nameof(DRASALIXClaimTypes.DepartmentId), user.DepartmentId.Value.ToString()));
        }

        if (!string.IsNullOrEmpty(user.AvatarUri))
        {
            claims.Add(new Claim(nameof(user.AvatarUri), user.AvatarUri));
        }

        claims.AddRange(roleNames.Select(name => new Claim("role", name)));
        // Distinct keeps each permission to a single claim.
        claims.AddRange(permissions.Distinct().Select(permission => new Claim(ApplicationUserManager.PermissionsClaimType, permission)));

        // One UTC instant is used for issued-at, not-before and expiry, so the three stay
        // consistent.
        var now = dateTimeOffsetProvider.GetNow().UtcDateTime;
        // The token is signed with HMAC-SHA256 using the JwtOptions key. Example: with the default
        // 15-minute access lifetime, it expires 15 minutes after now.
        return new JsonWebTokenHandler().CreateToken(new SecurityTokenDescriptor
        {
            Subject = new ClaimsIdentity(claims),
            Issuer = _options.Issuer,
            Audience = _options.Audience,
            IssuedAt = now,
            NotBefore = now,
            Expires = now + (await db.GetTokenLifetimesAsync(_options)).Access,
            SigningCredentials = new SigningCredentials(_options.SigningKey, SecurityAlgorithms.HmacSha256)
        });
    }

    /// <summary>
    /// Takes 64 random bytes from the cryptographic generator and Base64-encodes them to 88
    /// characters.
    /// </summary>
    public string GenerateRefreshToken() => Convert.ToBase64String(RandomNumberGenerator.GetBytes(64));

    /// <summary>
    /// Checks signature, issuer and audience but not lifetime, and throws if any check fails.
    /// JwtSecurityTokenHandler maps inbound claim types by default, so short names such as "role"
    /// may come back as the long ClaimTypes names.
    /// </summary>
    public ClaimsPrincipal GetPrincipalFromExpiredToken(string token) =>
        new System.IdentityModel.Tokens.Jwt.JwtSecurityTokenHandler().ValidateToken(token, _options.CreateValidationParameters(validateLifetime: false), out _);
}
