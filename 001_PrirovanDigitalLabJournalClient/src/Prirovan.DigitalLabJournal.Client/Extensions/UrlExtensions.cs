/*
 * Turns a relative path into an absolute URL on the tenant's subdomain.
 */
using Flurl;
using Prirovan.DigitalLabJournal.Client.Contracts.Providers;

namespace Prirovan.DigitalLabJournal.Client.Extensions;

public static class UrlExtensions
{
    public static Url AsAbsolute(this string relativeUrl, IUrlProvider urlProvider, string tenantName)
    {
        var host = urlProvider.Domain;

        if (!string.IsNullOrEmpty(tenantName) && !host.Contains("localhost", StringComparison.OrdinalIgnoreCase))
            host = $"{tenantName}.{host}";

        return new Url($"{new Uri(urlProvider.ApiUrl).Scheme}://{host}/{relativeUrl.TrimStart('/')}");
    }
}
