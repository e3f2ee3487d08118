/*
 * Registers two named HttpClients whose base address is the API URL from UrlProvider.GetApiUrl,
 * built from configuration and the host's base address. DefaultClient sends its requests through
 * HttpInterceptorHandler. ExternalAuthClient adds a handler that sets browser request credentials
 * to Include, so the browser attaches its cookies to those fetch calls.
 */
using Microsoft.AspNetCore.Components.WebAssembly.Hosting;
using Microsoft.AspNetCore.Components.WebAssembly.Http;
using Microsoft.Extensions.DependencyInjection;
using Prirovan.DigitalLabJournal.Client.Providers;
using Prirovan.DigitalLabJournal.Client.Services;

namespace Prirovan.DigitalLabJournal.Client.Extensions;

public static class HttpClientExtensions
{
    public const string DefaultClient = "DefaultClient";
    public const string ExternalAuthClient = "ExternalAuthClient";

    public static IServiceCollection AddHttpInterceptor(this IServiceCollection services, WebAssemblyHostBuilder builder)
    {
        // Registered as transient because the HttpClient factory needs a new handler instance for
        // each pipeline it builds.
        services.AddTransient<HttpInterceptorHandler>();
        services.AddHttpClient(DefaultClient, client => client.BaseAddress = GetApiUri(builder))
            .AddHttpMessageHandler<HttpInterceptorHandler>();

        return services;
    }

    public static IServiceCollection AddHttpExternalAuth(this IServiceCollection services, WebAssemblyHostBuilder builder)
    {
        services.AddTransient<IncludeCredentialsHandler>();
        services.AddHttpClient(ExternalAuthClient, client => client.BaseAddress = GetApiUri(builder))
            .AddHttpMessageHandler<IncludeCredentialsHandler>();

        return services;
    }

    /// <summary>
    /// Runs inside the configure lambdas, so the URL is resolved when a client is configured rather
    /// than at registration.
    /// </summary>
    private static Uri GetApiUri(WebAssemblyHostBuilder builder) =>
        new(UrlProvider.GetApiUrl(builder.Configuration, builder.HostEnvironment.BaseAddress));

    private sealed class IncludeCredentialsHandler : DelegatingHandler
    {
        protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            request.SetBrowserRequestCredentials(BrowserRequestCredentials.Include);
            return base.SendAsync(request, cancellationToken);
        }
    }
}
