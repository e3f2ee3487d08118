/*
 * Registers Identity with confirmed accounts required, and makes JWT bearer the default scheme for
 * authenticating and challenging. It adds one authorization policy per known permission and the
 * scoped token, auth and permission services. The bearer validation parameters are built from the
 * same JwtOptions the token generator signs with, so both sides agree on key, issuer and audience.
 */
using Microsoft.AspNetCore.Identity;
using Microsoft.AspNetCore.Authentication.JwtBearer;
using Microsoft.Extensions.Options;
using Prirovan.DigitalLabJournal.Application.Common.Contracts.Application;
using Prirovan.DigitalLabJournal.Application.Common.Contracts.Infrastructure.Identity;
using Prirovan.DigitalLabJournal.Application.Common.Managers;
using Prirovan.DigitalLabJournal.Application.Entities.Identity;
using Prirovan.DigitalLabJournal.CrossCutting.Helpers;
using Prirovan.DigitalLabJournal.Server.Persistence;

namespace Prirovan.DigitalLabJournal.Server.Identity;

internal static class IdentitySetup
{
    public static IServiceCollection AddIdentityAndTokens(this IServiceCollection services, IConfiguration configuration)
    {
        services.Configure<JwtOptions>(configuration.GetSection(JwtOptions.SectionName));

        services.AddIdentity<DrasalixUser, DrasalixRole>(options => options.SignIn.RequireConfirmedAccount = true)
            .AddUserManager<ApplicationUserManager>()
            .AddRoleManager<ApplicationRoleManager>()
            .AddEntityFrameworkStores<ApplicationDbContext>()
            .AddDefaultTokenProviders();

        services.AddAuthentication(options =>
            {
                options.DefaultScheme = JwtBearerDefaults.AuthenticationScheme;
                options.DefaultAuthenticateScheme = JwtBearerDefaults.AuthenticationScheme;
                options.DefaultChallengeScheme = JwtBearerDefaults.AuthenticationScheme;
            })
            .AddJwtBearer();
        // Named options for the bearer scheme are configured when first resolved, reading the
        // bound JwtOptions, so the validation parameters follow the "Jwt" configuration section.
        services.AddOptions<JwtBearerOptions>(JwtBearerDefaults.AuthenticationScheme)
            .Configure<IOptions<JwtOptions>>((options, jwtOptions) => options.TokenValidationParameters = jwtOptions.Value.CreateValidationParameters());

        // Each policy is named after its permission. It passes only when the user holds a claim of
        // the permissions claim type with exactly that value, as TokenGeneratorService writes into
        // the access token.
        var permissions = new PermissionHelper().GetPermissions();
        services.AddAuthorization(options =>
        {
            foreach (var permission in permissions)
            {
                options.AddPolicy(permission, policy => policy.RequireClaim(ApplicationUserManager.PermissionsClaimType, permission));
            }
        });

        // These services are scoped, so within one request they share the request's
        // ApplicationDbContext.
        services.AddScoped<ITokenGeneratorService, TokenGeneratorService>();
        services.AddScoped<IAuthService, AuthService>();
        services.AddScoped<IPermissionService, PermissionService>();

        return services;
    }
}
