// Stand-in for an external sign-in service's registration (e.g. AddMicrosoftAccount): adds the scheme under the provider's name.
using Microsoft.AspNetCore.Authentication;

namespace ExternalSignIn;

public static class ExternalSignInExtensions
{
    public static AuthenticationBuilder AddExternalSignIn(this AuthenticationBuilder builder, string scheme, Action<ExternalSignInOptions> configureOptions) =>
        builder.AddScheme<ExternalSignInOptions, ExternalSignInHandler>(scheme, scheme, configureOptions);
}
