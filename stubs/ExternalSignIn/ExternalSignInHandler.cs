// Stand-in for an external sign-in service (a Microsoft or Google account): a challenge signs in the configured identity
// at once, as the service would after the user logged in there, and returns to the challenge's redirect URI.
using System.Security.Claims;
using System.Text.Encodings.Web;
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;

namespace ExternalSignIn;

public sealed class ExternalSignInHandler(IOptionsMonitor<ExternalSignInOptions> options, ILoggerFactory logger, UrlEncoder encoder)
    : AuthenticationHandler<ExternalSignInOptions>(options, logger, encoder)
{
    protected override Task<AuthenticateResult> HandleAuthenticateAsync() => Task.FromResult(AuthenticateResult.NoResult());

    protected override async Task HandleChallengeAsync(AuthenticationProperties properties)
    {
        // Without an Email the challenge answers 403, where a real service shows its log-in page.
        if (string.IsNullOrWhiteSpace(Options.Email))
        {
            Response.StatusCode = StatusCodes.Status403Forbidden;
            return;
        }

        var identity = new ClaimsIdentity(
        [
            new Claim(ClaimTypes.NameIdentifier, Options.Email, ClaimValueTypes.String, ClaimsIssuer),
            new Claim(ClaimTypes.Email, Options.Email, ClaimValueTypes.String, ClaimsIssuer),
            new Claim(ClaimTypes.Name, $"{Options.Name} {Options.Surname}".Trim(), ClaimValueTypes.String, ClaimsIssuer),
            new Claim(ClaimTypes.GivenName, Options.Name, ClaimValueTypes.String, ClaimsIssuer),
            new Claim(ClaimTypes.Surname, Options.Surname, ClaimValueTypes.String, ClaimsIssuer)
        ], Scheme.Name);

        await Context.SignInAsync(Options.SignInScheme, new ClaimsPrincipal(identity), properties);
        Response.Redirect(properties.RedirectUri ?? "/");
    }
}
