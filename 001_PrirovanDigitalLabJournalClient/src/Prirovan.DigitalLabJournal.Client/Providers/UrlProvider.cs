/*
 * Works out the API base URL and the domain once, when the provider is constructed.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Configuration;
using Prirovan.DigitalLabJournal.Client.Contracts.Providers;
using Prirovan.DigitalLabJournal.Client.Infrastructure.Extensions;

namespace Prirovan.DigitalLabJournal.Client.Providers;

public sealed class UrlProvider : IUrlProvider
{
    public UrlProvider(IConfiguration configuration, NavigationManager navigationManager)
    {
        ApiUrl = GetApiUrl(configuration, navigationManager.BaseUri);

        // A non-empty Domain setting wins; otherwise the domain is taken from the base URI's
        // authority, which includes any port.
        if (configuration["Domain"] is { Length: > 0 } domain)
        {
            Domain = domain;
        }
        else
        {
            var tenantName = navigationManager.GetTenantName();
            var authority = new Uri(navigationManager.BaseUri).Authority;
            // With a tenant name, the first tenantName.Length + 1 characters are cut from the
            // authority. For example, a 4-letter name on abcd.host:5001 leaves host:5001.
            Domain = tenantName.Length > 0 ? authority[(tenantName.Length + 1)..] : authority;
        }
    }

    public string Domain { get; }
    public string ApiUrl { get; }

    public static string GetApiUrl(IConfiguration configuration, string baseAddress) =>
        configuration["ApiUrl"] is { Length: > 0 } apiUrl ? apiUrl.TrimEnd('/') + "/" : baseAddress + "api/";
}
