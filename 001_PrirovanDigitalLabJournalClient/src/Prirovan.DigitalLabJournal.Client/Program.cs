/*
 * Starts the Blazor WebAssembly client. It mounts App at the #app element and HeadOutlet after
 * head, then registers HTTP, authentication, API client, navigation, localization, validation and
 * UI library services before building the host. Before RunAsync it sets the culture from local
 * storage, so rendering starts with the saved culture. Registration order matters where a step
 * reads the collection at that moment: Add_Policies builds a provider only from what was
 * registered before it.
 */
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Components.WebAssembly.Hosting;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Localization;
using MudBlazor;
using MudBlazor.Services;
using Prirovan.DigitalLabJournal.Client.Consumers;
using Prirovan.DigitalLabJournal.Client.Contracts.Consumers;
using Prirovan.DigitalLabJournal.Client.Contracts.Managers;
using Prirovan.DigitalLabJournal.Client.Contracts.Providers;
using Prirovan.DigitalLabJournal.Client.Contracts.Services;
using Prirovan.DigitalLabJournal.Client.Extensions;
using Prirovan.DigitalLabJournal.Client.Helpers;
using Prirovan.DigitalLabJournal.Client.Infrastructure;
using Prirovan.DigitalLabJournal.Client.Infrastructure.Abstractions.Api;
using Prirovan.DigitalLabJournal.Client.Infrastructure.HealthCheck;
using Prirovan.DigitalLabJournal.Client.Mapper;
using Prirovan.DigitalLabJournal.Client.Providers;
using Prirovan.DigitalLabJournal.Client.Services;
using Telerik.Blazor.Services;

namespace Prirovan.DigitalLabJournal.Client;

public class Program
{
    public static async Task Main(string[] args)
    {
        // CreateDefault sets up the WebAssembly host with its default configuration, and the
        // builder.Configuration passed to AddConfiguration below comes from it.
        var builder = WebAssemblyHostBuilder.CreateDefault(args);
        builder.RootComponents.Add<App>("#app");
        builder.RootComponents.Add<HeadOutlet>("head::after");

        builder.Services.AddHttpInterceptor(builder);
        builder.Services.AddHttpExternalAuth(builder);

        builder.Services.AddOptions();
        builder.Services.AddSingleton<TelerikTextAlignConverter>();

        builder.Services.AddSingleton<IAppStateManager, AppStateManager>();
        builder.Services.AddScoped<SnackbarApiExceptionProvider>();

        builder.Services.AddSingleton<NavigationHistory>();
        builder.Services.AddSingleton<INavigationService, NavigationService>();
        builder.Services.AddSingleton<IBreadcrumbService, BreadcrumbService>();

        builder.Services.AddScoped<IAccessTokenProvider, AccessTokenProvider>();
        builder.Services.AddScoped<IUrlProvider, UrlProvider>();

        builder.Services.AddScoped<IAuthenticationService, AuthenticationService>();
        builder.Services.AddScoped<AuthStateProvider>();
        // AuthStateProvider is registered under its own type and again as
        // AuthenticationStateProvider, so components can request it under either type.
        builder.Services.AddScoped<AuthenticationStateProvider, AuthStateProvider>();

        builder.Services.AddScoped<IRefreshTokenService, RefreshTokenService>();
        builder.Services.AddScoped<IReturnUrlProvider, ReturnUrlProvider>();

        builder.Services.AddScoped<IApiService, Infrastructure.Services.ApiService>();
        builder.Services.AddScoped<IApiHealthCheckService, ApiHealthCheckService>();
        builder.Services.AddScoped<IAccountsClient, AccountsClient>();
        builder.Services.AddScoped<IManageClient, ManageClient>();
        builder.Services.AddScoped<IRolesClient, RolesClient>();
        builder.Services.AddScoped<IPermissionsClient, PermissionsClient>();
        builder.Services.AddScoped<IUsersClient, UsersClient>();
        builder.Services.AddScoped<IAppSettingsClient, AppSettingsClient>();
        builder.Services.AddScoped<IReportsClient, ReportsClient>();
        builder.Services.AddScoped<IFileUploadClient, FileUploadClient>();
        var services = builder.Services;
        // other services
        builder.Services.AddSingleton<ClientNavigationUrls>();

        builder.Services.AddScoped<RequiredChangePasswordManager>();
        builder.Services.AddScoped<InitiatorManager>();
        builder.Services.AddLocalization(option => option.ResourcesPath = "Resources");

        // This call runs before Add_Policies, because the temporary provider built there can
        // resolve only services registered up to that point.
        DependencyInjectionExtension.Add_Drasalix_Client_Infrastructure(services);

        builder.Services.Add_Policies();
        builder.Services.AddConfiguration(builder.Configuration);
        builder.Services.AddScoped<CultureManager>();

        builder.Services.AddSingleton<UsersMapper>();

        // Snackbars appear at the top right, fade in and out over 100 ms, stay visible for 3000 ms
        // (3 seconds) and show no close button.
        builder.Services.AddMudServices(config =>
        {
            config.SnackbarConfiguration.PositionClass = Defaults.Classes.Position.TopRight;
            config.SnackbarConfiguration.HideTransitionDuration = 100;
            config.SnackbarConfiguration.ShowTransitionDuration = 100;
            config.SnackbarConfiguration.VisibleStateDuration = 3000;
            config.SnackbarConfiguration.ShowCloseIcon = false;
        });

        builder.Services.AddTelerikBlazor();

        // This second call passes no options, so the permission policies added in Add_Policies
        // stay in place.
        builder.Services.AddAuthorizationCore();
        builder.Services.AddValidators();

        var host = builder.Build();

        // CultureManager is resolved from the built host and awaited before RunAsync, so the
        // culture is set before the first component renders. The helper has no catch, so an
        // exception here ends Main and the host never runs.
        await TrySetLocalizationFromLocalStorage(host.Services.GetRequiredService<CultureManager>());
        await host.RunAsync();
    }

    private static async Task TrySetLocalizationFromLocalStorage(CultureManager cultureManager)
    {
        await cultureManager.SetCultureFromLocalStorage();
    }
}
