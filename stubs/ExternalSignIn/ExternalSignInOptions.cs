// Stand-in for an external sign-in service (a Microsoft or Google account): the identity it "signs in", taken from the host's settings.
using Microsoft.AspNetCore.Authentication;

namespace ExternalSignIn;

public sealed class ExternalSignInOptions : AuthenticationSchemeOptions
{
    /// <summary>The scheme that keeps the signed-in external identity until the application takes it over.</summary>
    public string SignInScheme { get; set; } = string.Empty;

    public string Email { get; set; } = string.Empty;
    public string Name { get; set; } = string.Empty;
    public string Surname { get; set; } = string.Empty;
}
