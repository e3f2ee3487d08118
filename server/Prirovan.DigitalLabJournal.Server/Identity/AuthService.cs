/*
 * Signs a user in with a password, PIN or pattern and issues the JWT access token and the refresh
 * token that the refresh-token flow later checks. Login looks the user up, verifies the chosen
 * secret against the matching stored hash, checks email confirmation and the two-factor case, and
 * only then calls GenerateAccessAndRefreshTokens. That method asks the token generator for both
 * tokens and stores the refresh token and its expiry as user authentication tokens, under the
 * names the refresh handler reads. A new login therefore overwrites the pair that a previous login
 * stored.
 */
using System.Globalization;
using Microsoft.AspNetCore.Identity;
using Microsoft.Extensions.Localization;
using Microsoft.Extensions.Options;
using Prirovan.DigitalLabJournal.Application.Common.Contracts.Application;
using Prirovan.DigitalLabJournal.Application.Common.Contracts.Infrastructure.DateAndTime;
using Prirovan.DigitalLabJournal.Application.Common.Contracts.Infrastructure.Identity;
using Prirovan.DigitalLabJournal.Application.Common.Managers;
using Prirovan.DigitalLabJournal.Application.Common.Models;
using Prirovan.DigitalLabJournal.Application.Common.Models.Identity;
using Prirovan.DigitalLabJournal.Application.Entities.Identity;
using Prirovan.DigitalLabJournal.Application.Enums;
using Prirovan.DigitalLabJournal.Application.Features.Account.Commands.Login;
using Prirovan.DigitalLabJournal.Server.Persistence;
using static Prirovan.DigitalLabJournal.Application.Features.Account.Commands.RefreshToken.RefreshTokenCommand;

namespace Prirovan.DigitalLabJournal.Server.Identity;

internal sealed class AuthService(
    ApplicationUserManager userManager,
    ITokenGeneratorService tokenGeneratorService,
    IDateTimeOffsetProvider dateTimeOffsetProvider,
    IOptions<JwtOptions> options,
    IStringLocalizer<AuthService> localizer,
    ApplicationDbContext db) : IAuthService
{
    /// <summary>Checks the password, the PIN or the pattern (by <see cref="LoginCommand.LoginType"/>) against its hash, then that the account is confirmed.</summary>
    public async Task<Result<LoginResponse>> Login(LoginCommand request)
    {
        // The same input is tried as an email and then as a user name, so either one identifies
        // the account.
        var user = await userManager.FindByEmailAsync(request.Email) ?? await userManager.FindByNameAsync(request.Email);
        // Any login type other than PIN or pattern checks the ordinary password hash; when no user
        // was found the hash is null.
        var hash = request.LoginType switch
        {
            LoginType.LoginByPin => user?.PasswordPinHash,
            LoginType.LoginByPattern => user?.PasswordPatternHash,
            _ => user?.PasswordHash
        };

        // An unknown user, a missing hash, an empty secret and a wrong secret all get the same
        // error, so the response does not reveal which one failed. Only Failed rejects;
        // SuccessRehashNeeded is accepted as a match.
        if (user is null || string.IsNullOrEmpty(hash) || string.IsNullOrEmpty(request.Password)
            || userManager.PasswordHasher.VerifyHashedPassword(user, hash, request.Password) == PasswordVerificationResult.Failed)
        {
            return Result<LoginResponse>.Response.AddErrors(
                new Dictionary<string, string> { [nameof(LoginCommand.Password)] = localizer["Invalid login attempt."] },
                System.Net.HttpStatusCode.BadRequest);
        }

        // This runs only after the secret is proven; IdentitySetup sets RequireConfirmedAccount to
        // true.
        if (userManager.Options.SignIn.RequireConfirmedAccount && !await userManager.IsEmailConfirmedAsync(user))
        {
            return Result<LoginResponse>.Response.AddErrors(
                new Dictionary<string, string> { [nameof(LoginCommand.Email)] = localizer["Your email is not confirmed yet: open the link in the activation email first."] },
                System.Net.HttpStatusCode.BadRequest);
        }

        // Only password logins stop here for a second factor: no tokens are issued and the client
        // gets RequiresTwoFactor instead. PIN and pattern logins go straight on.
        if (user.TwoFactorEnabled && request.LoginType == LoginType.LoginByPassword)
        {
            return Result<LoginResponse>.Response.Ok(new LoginResponse { RequiresTwoFactor = true });
        }

        var (accessToken, refreshToken) = await GenerateAccessAndRefreshTokens(user, await userManager.HasPasswordAsync(user));
        return Result<LoginResponse>.Response.Ok(new LoginResponse { AuthResponse = new AuthResponse { AccessToken = accessToken, RefreshToken = refreshToken } });
    }

    /// <summary>Issues a new access token and a new refresh token, which replaces the user's previous one.</summary>
    public async Task<(string accessToken, string refreshToken)> GenerateAccessAndRefreshTokens(DrasalixUser user, bool hasPassword = true)
    {
        var accessToken = await tokenGeneratorService.GenerateAccessTokenAsync(user, hasPassword);
        var refreshToken = tokenGeneratorService.GenerateRefreshToken();
        // Example: with no refresh lifetime in the token settings, the JwtOptions default of 7
        // days is added to the current time.
        var expiryTime = dateTimeOffsetProvider.GetNow() + (await db.GetTokenLifetimesAsync(options.Value)).Refresh;

        // Both values are stored under one login provider, so a new login replaces the user's
        // previous refresh token and its expiry.
        await userManager.SetAuthenticationTokenAsync(user, RefreshTokenCommandHandler.LoginProvider, RefreshTokenCommandHandler.RefreshTokenName, refreshToken);
        // The round-trip "O" format with the invariant culture keeps the offset and parses back
        // exactly, whatever the server culture.
        await userManager.SetAuthenticationTokenAsync(user, RefreshTokenCommandHandler.LoginProvider, RefreshTokenCommandHandler.ExpiryTimeName,
            expiryTime.ToString("O", CultureInfo.InvariantCulture));

        return (accessToken, refreshToken);
    }
}
