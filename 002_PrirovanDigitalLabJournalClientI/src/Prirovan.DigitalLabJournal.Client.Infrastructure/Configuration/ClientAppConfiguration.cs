/*
 * Builds the client settings from configuration by reading the support contact email, and stops
 * start-up if that value is absent.
 */
using Ardalis.GuardClauses;

using Microsoft.Extensions.Configuration;

namespace Prirovan.DigitalLabJournal.Client.Infrastructure.Configuration;

public sealed record ClientAppConfiguration
{
    public string SupportContactEmail { get; set; }

    public static ClientAppConfiguration Create(IConfiguration configuration)
    {
        var clientAppConfiguration = new ClientAppConfiguration()
        {
            SupportContactEmail = configuration["SupportContactEmailInformation"]
        };

        // Guard.Against.NullOrEmpty throws when the key is missing (null) or set to an empty
        // string.
        Guard.Against.NullOrEmpty(clientAppConfiguration.SupportContactEmail, "Support-Emailaddress is not configured in appsettings.json. Please verify appsettings.json");

        return clientAppConfiguration;
    }

}
