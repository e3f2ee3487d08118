using System.Globalization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.WebUtilities;

namespace Prirovan.DigitalLabJournal.Client.Infrastructure.Extensions;

public static class NavigationManagerExtensions
{
    /// <summary>
    /// Returns the first host label when the host has more labels than its base domain.
    /// "acme.example.com" gives "acme" and "acme.localhost" gives "acme". "example.com",
    /// "localhost" and IP hosts give "".
    /// </summary>
    public static string GetTenantName(this NavigationManager navigationManager)
    {
        var baseUri = new Uri(navigationManager.BaseUri);
        if (baseUri.HostNameType != UriHostNameType.Dns)
        {
            return string.Empty;
        }

        var labels = baseUri.Host.Split('.');
        var domainLabelCount = labels[^1].Equals("localhost", StringComparison.OrdinalIgnoreCase) ? 1 : 2;

        return labels.Length > domainLabelCount ? labels[0] : string.Empty;
    }

    /// <summary>
    /// Values are parsed with the invariant culture. A missing key or a format, cast or overflow
    /// error returns false with default. Any other exception propagates.
    /// </summary>
    public static bool TryGetQueryString<T>(this NavigationManager navigationManager, string key, out T value)
    {
        var query = QueryHelpers.ParseQuery(navigationManager.ToAbsoluteUri(navigationManager.Uri).Query);
        if (query.TryGetValue(key, out var queryValue))
        {
            try
            {
                value = (T)Convert.ChangeType(queryValue.ToString(), typeof(T), CultureInfo.InvariantCulture);
                return true;
            }
            catch (Exception ex) when (ex is FormatException or InvalidCastException or OverflowException)
            {
            }
        }

        value = default!;
        return false;
    }

    /// <summary>
    /// value is left untouched when the key is missing or unparsable, so the caller's default
    /// survives.
    /// </summary>
    public static bool TryGetQueryString(this NavigationManager navigationManager, string key, ref string value)
    {
        if (!navigationManager.TryGetQueryString<string>(key, out var queryValue))
        {
            return false;
        }

        value = queryValue;
        return true;
    }
}
