/*
 * A bUnit context wired with the client services the log-in path needs, with HTTP calls routed
 * in-memory to a ServerFactory when one is given. SignedInAsAdmin adds the authorization pieces,
 * logs in as the administrator against the server and writes the access token into the in-memory
 * localStorage, where the client's services can find it. BrowserJSRuntime wraps bUnit's runtime:
 * localStorage.getItem, setItem and removeItem go to a dictionary, and every other JS call goes on
 * to bUnit's loose interop.
 */
using Blazored.LocalStorage;
using Bunit;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.JSInterop;
using MudBlazor.Services;
using Prirovan.DigitalLabJournal.Client;
using Prirovan.DigitalLabJournal.Client.Consumers;
using Prirovan.DigitalLabJournal.Client.Contracts.Consumers;
using Prirovan.DigitalLabJournal.Client.Contracts.Managers;
using Prirovan.DigitalLabJournal.Client.Contracts.Providers;
using Prirovan.DigitalLabJournal.Client.Contracts.Services;
using Prirovan.DigitalLabJournal.Client.Extensions;
using Prirovan.DigitalLabJournal.Client.Helpers;
using Prirovan.DigitalLabJournal.Client.Infrastructure;
using Prirovan.DigitalLabJournal.Client.Infrastructure.Abstractions.Api;
using Prirovan.DigitalLabJournal.Client.Providers;
using Prirovan.DigitalLabJournal.Client.Services;
using Prirovan.DigitalLabJournal.CrossCutting.Enums;
using Prirovan.DigitalLabJournal.Tests.Server;

namespace Prirovan.DigitalLabJournal.Tests.ClientLogIn;

/// <summary>
/// The client's services as Program.Main registers them (the lines the log-in reaches), its "DefaultClient"
/// with the HTTP interceptor pointed at the test server. JS is bUnit's loose JSInterop; the browser's
/// localStorage is kept in memory.
/// </summary>
public sealed class ClientContext : BunitContext
{
    public ClientContext(ServerFactory? server = null)
    {
        // Loose mode makes JS calls that were not set up return default values instead of failing
        // the render.
        JSInterop.Mode = JSRuntimeMode.Loose;
        // Replaces the registered IJSRuntime so localStorage calls reach the in-memory store
        // below.
        Services.AddSingleton<IJSRuntime>(new BrowserJSRuntime((IJSInProcessRuntime)JSInterop.JSRuntime));
        // An empty configuration, so services that take IConfiguration resolve without settings.
        Services.AddSingleton<IConfiguration>(new ConfigurationBuilder().Build());

        Services.AddTransient<HttpInterceptorHandler>();
        var defaultClient = Services.AddHttpClient(HttpClientExtensions.DefaultClient, client => client.BaseAddress = new Uri("http://localhost/api/"))
            .AddHttpMessageHandler<HttpInterceptorHandler>();
        if (server is not null)
        {
            // With a server, the innermost handler is the test server's in-memory handler, so no
            // network is used. Without one, the client keeps its default handler.
            defaultClient.ConfigurePrimaryHttpMessageHandler(() => server.Server.CreateHandler());
        }

        Services.AddSingleton<IAppStateManager, AppStateManager>();
        Services.AddSingleton<NavigationHistory>();
        Services.AddSingleton<IBreadcrumbService, BreadcrumbService>();
        Services.AddScoped<IUrlProvider, UrlProvider>();
        Services.AddScoped<IAccessTokenProvider, AccessTokenProvider>();
        Services.AddScoped<IAuthenticationService, AuthenticationService>();
        Services.AddScoped<AuthStateProvider>();
        Services.AddScoped<AuthenticationStateProvider, AuthStateProvider>();
        Services.AddScoped<IRefreshTokenService, RefreshTokenService>();
        Services.AddScoped<IReturnUrlProvider, ReturnUrlProvider>();
        Services.AddScoped<IApiService, Prirovan.DigitalLabJournal.Client.Infrastructure.Services.ApiService>();
        Services.AddScoped<IAccountsClient, AccountsClient>();
        Services.AddSingleton<ClientNavigationUrls>();
        Services.AddScoped<RequiredChangePasswordManager>();
        Services.AddScoped<InitiatorManager>();
        Services.AddLocalization(option => option.ResourcesPath = "Resources");
        DependencyInjectionExtension.Add_Drasalix_Client_Infrastructure(Services);
        Services.AddMudServices();
        Services.AddValidators();
    }

    /// <summary>A context signed in as the administrator, with the client's policies, for pages that ask for a permission.</summary>
    public static async Task<ClientContext> SignedInAsAdmin(ServerFactory server)
    {
        var client = new ClientContext(server);
        client.Services.Add_Policies();
        client.Services.AddCascadingAuthenticationState();
        client.Services.AddTransient<IAuthorizationService, DefaultAuthorizationService>();
        // A real token from the test server's password login for the administrator.
        var token = (await server.LoginResponse(ServerFactory.AdminEmail, ServerFactory.AdminPassword)).AuthResponse.AccessToken;
        // Blazored serializes the token and calls localStorage.setItem, which lands in
        // BrowserJSRuntime's dictionary under the key "AccessToken".
        await client.Services.GetRequiredService<ILocalStorageService>().SetItemAsync(nameof(AppLocalStorage.AccessToken), token);
        return client;
    }

    private sealed class BrowserJSRuntime(IJSInProcessRuntime browser) : IJSInProcessRuntime
    {
        private readonly Dictionary<string, string> _localStorage = new();

        /// <summary>
        /// Only identifiers starting with "localStorage." are answered from memory; everything else
        /// goes to bUnit. getItem's result is cast to TResult, so a missing key gives null.
        /// </summary>
        public TResult Invoke<TResult>(string identifier, params object?[]? args) =>
            identifier.StartsWith("localStorage.") ? (TResult)LocalStorage(identifier, args!)! : browser.Invoke<TResult>(identifier, args);

        public ValueTask<TValue> InvokeAsync<TValue>(string identifier, object?[]? args) =>
            InvokeAsync<TValue>(identifier, CancellationToken.None, args);

        /// <summary>
        /// The async path reuses the synchronous one and wraps it in a completed ValueTask. The
        /// cancellation token only matters for calls passed through to bUnit.
        /// </summary>
        public ValueTask<TValue> InvokeAsync<TValue>(string identifier, CancellationToken cancellationToken, object?[]? args) =>
            identifier.StartsWith("localStorage.")
                ? ValueTask.FromResult(Invoke<TValue>(identifier, args))
                : browser.InvokeAsync<TValue>(identifier, cancellationToken, args);

        /// <summary>
        /// getItem on a missing key gives null. setItem overwrites an existing key. removeItem on a
        /// missing key does nothing. Any other localStorage member, such as clear, throws
        /// NotSupportedException.
        /// </summary>
        private object? LocalStorage(string identifier, object?[] args)
        {
            var key = (string)args[0]!;
            switch (identifier)
            {
                case "localStorage.getItem":
                    return _localStorage.GetValueOrDefault(key);
                case "localStorage.setItem":
                    _localStorage[key] = (string)args[1]!;
                    return null;
                case "localStorage.removeItem":
                    _localStorage.Remove(key);
                    return null;
                default:
                    throw new NotSupportedException(identifier);
            }
        }
    }
}
