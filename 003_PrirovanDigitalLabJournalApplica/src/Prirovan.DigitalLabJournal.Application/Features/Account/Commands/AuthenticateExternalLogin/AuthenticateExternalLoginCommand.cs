/*
 * Completes an external sign-in through MediatR. The handler authenticates the current HTTP
 * request against the scheme named in the command and turns the outcome into a Result. On success
 * it copies the principal's claims and appends an authentication-method claim that names the
 * scheme. On failure, the exception type set by the authentication handler chooses between
 * Unauthorized, Forbidden and server-error results. The handler needs an active HttpContext, so it
 * can only run inside a request.
 */
using MediatR;
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Http;
using Microsoft.IdentityModel.Tokens;
using System.Security.Authentication;
using System.Security.Claims;
using Prirovan.DigitalLabJournal.Application.Common.Models;
using Prirovan.DigitalLabJournal.Application.Common.Models.Identity;

namespace Prirovan.DigitalLabJournal.Application.Features.Account.Commands.AuthenticateExternalLogin;

public sealed class AuthenticateExternalLoginCommand : IRequest<Result<AuthenticateExternalLoginResponse>>
{
    /// <summary>
    /// Name of the registered authentication scheme to authenticate against; it also becomes the
    /// value of the added authentication-method claim.
    /// </summary>
    public string AuthenticationScheme { get; set; }

    public sealed class ExternalLoginCallBackCommandCommandHandler : IRequestHandler<AuthenticateExternalLoginCommand, Result<AuthenticateExternalLoginResponse>>
    {
        private readonly IHttpContextAccessor _httpContextAccessor;

        public ExternalLoginCallBackCommandCommandHandler(
            IHttpContextAccessor httpContextAccessor)
        {
            _httpContextAccessor = httpContextAccessor;
        }

        public async Task<Result<AuthenticateExternalLoginResponse>> Handle(AuthenticateExternalLoginCommand request, CancellationToken cancellationToken)
        {
            // Outside an HTTP request the accessor yields no context, and the handler throws
            // instead of returning a Result.
            if (_httpContextAccessor.HttpContext == null)
            {
                throw new ArgumentNullException("HttpContext");
            }

            AuthenticateResult authenticateResult = await _httpContextAccessor.HttpContext.AuthenticateAsync(request.AuthenticationScheme);

            if (authenticateResult.Succeeded)
            {
                // ToList builds a new list, so the extra claim is appended to that list and not to
                // the principal's own claims.
                List<Claim> claims = authenticateResult.Principal.Claims.ToList();
                UserInfo externalLoginInfo = ExtractLoginInfo(authenticateResult.Principal, request.AuthenticationScheme);
                // For scheme "External" the list gains a claim of type AuthenticationMethod with
                // value "External"; a null scheme gives an empty value.
                claims.AddRange(new List<Claim>
                {
                    new(ClaimTypes.AuthenticationMethod, externalLoginInfo.LoginProvider ?? string.Empty)
                });

                var response = new AuthenticateExternalLoginResponse
                {
                    Claims = claims
                };

                return Result<AuthenticateExternalLoginResponse>.Response.Ok(response);
            }
            else if (authenticateResult.Failure is not null)
            {
                // Only the failure's exception type is inspected, and each branch returns a fixed
                // message, so the exception's own text never reaches the caller.
                switch (authenticateResult.Failure)
                {
                    case SecurityTokenValidationException:
                        return Result<AuthenticateExternalLoginResponse>.Response.Unauthorized("Authentication failed. Please check your credentials.");
                    case AuthenticationException:
                        return Result<AuthenticateExternalLoginResponse>.Response.Forbidden("Authentication failed. Please check your credentials.");
                    default:
                        return Result<AuthenticateExternalLoginResponse>.Response.ServerError("Authentication failed. Please try again later.");
                }
            }

            // Reached when authentication neither succeeded nor recorded a failure, as with a
            // no-result outcome.
            return Result<AuthenticateExternalLoginResponse>.Response.ServerError("Authentication failed. Please try again later.");
        }

        /// <summary>
        /// Takes the first value of each standard claim type and uses an empty string when that
        /// claim is absent; Handle reads only LoginProvider from it.
        /// </summary>
        private static UserInfo ExtractLoginInfo(ClaimsPrincipal principal, string authenticationScheme)
        {
            return new UserInfo
            {
                Email = principal.Claims.Where(c => c.Type == ClaimTypes.Email)
                    .Select(c => c.Value).FirstOrDefault() ?? string.Empty,
                FirstName = principal.Claims.Where(c => c.Type == ClaimTypes.GivenName)
                    .Select(c => c.Value).FirstOrDefault() ?? string.Empty,
                LastName = principal.Claims.Where(c => c.Type == ClaimTypes.Surname)
                    .Select(c => c.Value).FirstOrDefault() ?? string.Empty,
                DisplayName = principal.Claims.Where(c => c.Type == ClaimTypes.Name)
                    .Select(c => c.Value).FirstOrDefault() ?? string.Empty,
                ProviderKey = principal.Claims.Where(c => c.Type == ClaimTypes.NameIdentifier)
                    .Select(c => c.Value).FirstOrDefault() ?? string.Empty,
                LoginProvider = authenticationScheme ?? string.Empty
            };
        }
    }
}
