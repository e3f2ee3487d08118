/*
 * Holds the claims from a successful external login; only this assembly can set them.
 */
using System.Security.Claims;

namespace Prirovan.DigitalLabJournal.Application.Features.Account.Commands.AuthenticateExternalLogin;

public sealed class AuthenticateExternalLoginResponse
{
    public List<Claim> Claims { get; internal set; }
}
