using MediatR;
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Identity;
using Microsoft.Extensions.Localization;
using System.Net;
using System.Security.Claims;
using Prirovan.DigitalLabJournal.Application.Common.Contracts.Application;
using Prirovan.DigitalLabJournal.Application.Common.Extensions;
using Prirovan.DigitalLabJournal.Application.Common.Managers;
using Prirovan.DigitalLabJournal.Application.Common.Models;
using Prirovan.DigitalLabJournal.Application.Common.Models.Identity;
using Prirovan.DigitalLabJournal.Application.Entities.Identity;
using Prirovan.DigitalLabJournal.Application.Features.Account.Commands.AuthenticateExternalLogin;
using Prirovan.DigitalLabJournal.Application.Features.Account.Commands.Login;

namespace Prirovan.DigitalLabJournal.Application.Features.Account.Commands.RegisterExternalLogin;

/// <summary>Turns the identity signed in by an external login provider into the application's user and tokens.</summary>
public sealed class RegisterExternalLoginCommand : IRequest<Result<LoginResponse>>
{
    /// <summary>
    /// Links the external identity to an existing account by provider key, or creates a new
    /// account. It never links by email alone.
    /// </summary>
    public sealed class RegisterExternalLoginCommandHandler : IRequestHandler<RegisterExternalLoginCommand, Result<LoginResponse>>
    {
        private readonly ISender _sender;
        private readonly ApplicationUserManager _userManager;
        private readonly ApplicationRoleManager _roleManager;
        private readonly IAuthService _authService;
        private readonly IHttpContextAccessor _httpContextAccessor;
        private readonly IStringLocalizer<RegisterExternalLoginCommandHandler> _localizer;

        public RegisterExternalLoginCommandHandler(
            ISender sender,
            ApplicationUserManager userManager,
            ApplicationRoleManager roleManager,
            IAuthService authService,
            IHttpContextAccessor httpContextAccessor,
            IStringLocalizer<RegisterExternalLoginCommandHandler> localizer)
        {
            _sender = sender;
            _userManager = userManager;
            _roleManager = roleManager;
            _authService = authService;
            _httpContextAccessor = httpContextAccessor;
            _localizer = localizer;
        }

        public async Task<Result<LoginResponse>> Handle(RegisterExternalLoginCommand request, CancellationToken cancellationToken)
        {
            // The identity is read from the external cookie scheme. Its errors and status code are
            // passed through unchanged.
            var authenticated = await _sender.Send(new AuthenticateExternalLoginCommand { AuthenticationScheme = IdentityConstants.ExternalScheme }, cancellationToken);
            if (!authenticated.IsSuccess)
            {
                return Result<LoginResponse>.Response.AddErrors(authenticated.Errors, authenticated.StatusCode);
            }

            var claims = authenticated.Payload!.Claims;
            // NameIdentifier gives the provider key. Its Issuer is used as both the provider name
            // and the display name.
            var providerKey = claims.FirstOrDefault(c => c.Type == ClaimTypes.NameIdentifier);
            var email = claims.FirstOrDefault(c => c.Type == ClaimTypes.Email)?.Value;
            // Both values are required: the email becomes the user name of any account created
            // here.
            if (providerKey == null || string.IsNullOrWhiteSpace(email))
            {
                return Result<LoginResponse>.Response.BadRequest(_localizer["The external login provider did not name an email address."]);
            }

            var loginInfo = new UserLoginInfo(providerKey.Issuer, providerKey.Value, providerKey.Issuer);
            var user = await _userManager.FindByLoginAsync(loginInfo.LoginProvider, loginInfo.ProviderKey);
            // If an account already uses this email but has no link to this provider, the request
            // is refused instead of linking it.
            if (user == null && await _userManager.FindByEmailAsync(email) != null)
            {
                return Result<LoginResponse>.Response.BadRequest(_localizer["An account with this email address already exists."]);
            }
            if (user == null)
            {
                // New accounts use the email as the user name and are marked confirmed without a
                // confirmation mail.
                user = new DrasalixUser
                {
                    UserName = email,
                    Email = email,
                    EmailConfirmed = true,
                    Name = claims.FirstOrDefault(c => c.Type == ClaimTypes.GivenName)?.Value,
                    Surname = claims.FirstOrDefault(c => c.Type == ClaimTypes.Surname)?.Value
                };
                // Only roles flagged IsDefault are assigned, and this happens before CreateAsync.
                _userManager.AssignRolesToUser(null, user, _roleManager.Roles.Where(r => r.IsDefault).Select(r => r.Id.ToString()).ToList());

                var created = await _userManager.CreateAsync(user);
                if (!created.Succeeded)
                {
                    return Result<LoginResponse>.Response.AddErrors(created.Errors.ToApplicationResult(), HttpStatusCode.InternalServerError);
                }
            }

            // The check matches on provider name, not key. A second key from the same provider is
            // never added.
            if ((await _userManager.GetLoginsAsync(user)).All(l => l.LoginProvider != loginInfo.LoginProvider))
            {
                var added = await _userManager.AddLoginAsync(user, loginInfo);
                if (!added.Succeeded)
                {
                    return Result<LoginResponse>.Response.AddErrors(added.Errors.ToApplicationResult(), HttpStatusCode.InternalServerError);
                }
            }

            // The external cookie is cleared only once the account and link exist; earlier
            // failures leave it in place. This needs a live HttpContext. Accounts created here
            // have no password, so the tokens are issued with hasPassword false.
            await _httpContextAccessor.HttpContext!.SignOutAsync(IdentityConstants.ExternalScheme);

            (string accessToken, string refreshToken) = await _authService.GenerateAccessAndRefreshTokens(user, await _userManager.HasPasswordAsync(user));

            return Result<LoginResponse>.Response.Ok(new LoginResponse { AuthResponse = new AuthResponse { AccessToken = accessToken, RefreshToken = refreshToken } });
        }
    }
}
