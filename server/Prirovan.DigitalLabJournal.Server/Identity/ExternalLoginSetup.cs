using ExternalSignIn;
using Microsoft.AspNetCore.Identity;

namespace Prirovan.DigitalLabJournal.Server.Identity;

internal static class ExternalLoginSetup
{
    /// <summary>The external login provider named by "ExternalLogin:Provider"; its identity (Email, Name, Surname) comes from the same section.</summary>
    public static IServiceCollection AddExternalLogin(this IServiceCollection services, IConfiguration configuration)
    {
        var section = configuration.GetSection("ExternalLogin");
        if (section["Provider"] is { Length: > 0 } provider)
        {
            services.AddAuthentication().AddExternalSignIn(provider, options =>
            {
                section.Bind(options);
                options.SignInScheme = IdentityConstants.ExternalScheme;
            });
        }

        return services;
    }
}
