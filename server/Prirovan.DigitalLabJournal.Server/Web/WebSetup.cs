/*
 * Wires the HTTP layer in three steps. AddApiWeb registers services, and UseApiErrors makes
 * exceptions and empty error statuses under /api answer in the ApiResults format. MapApi mounts
 * every endpoint group under an authorized, validated "api" prefix with a JSON 404 fallback.
 */
using Prirovan.DigitalLabJournal.Application.Changelogs;
using Prirovan.DigitalLabJournal.Server.Endpoints;
using Prirovan.DigitalLabJournal.Server.Services;

namespace Prirovan.DigitalLabJournal.Server.Web;

internal static class WebSetup
{
    public static IServiceCollection AddApiWeb(this IServiceCollection services)
    {
        // Case-insensitive matching lets JSON bodies bind whatever property casing the client
        // sends.
        services.ConfigureHttpJsonOptions(options => options.SerializerOptions.PropertyNameCaseInsensitive = true);
        services.AddExceptionHandler<ApiExceptionHandler>();
        services.AddProblemDetails();
        services.AddHttpContextAccessor();
        services.AddLocalization();
        // One ChangelogManager, pointed at CHANGELOG.md in the app's base directory, is shared
        // across requests.
        services.AddSingleton(_ => new ChangelogManager(Path.Combine(AppContext.BaseDirectory, "CHANGELOG.md")));
        services.AddHostedService<ViolationDetector>();

        return services;
    }

    /// <summary>Exceptions and bodiless API errors (401, 403, 405...) answer in the wire format.</summary>
    public static WebApplication UseApiErrors(this WebApplication app)
    {
        app.UseExceptionHandler();
        app.UseStatusCodePages(async context =>
        {
            var httpContext = context.HttpContext;
            // Paths outside /api get no body written here, so non-API responses keep their empty
            // status.
            if (httpContext.Request.Path.StartsWithSegments("/api"))
            {
                await ApiResults.Error(httpContext.Response.StatusCode, null).ExecuteAsync(httpContext);
            }
        });

        return app;
    }

    /// <summary>All API routes live under "api/"; an unknown one answers 404 in the wire format instead of the client's index.html.</summary>
    public static WebApplication MapApi(this WebApplication app)
    {
        var api = app.MapGroup("api").RequireAuthorization().AddEndpointFilter<ValidationFilter>();
        api.MapAccountApi();
        api.MapManageApi();
        api.MapDepartmentApi();
        api.MapJournalApi();
        api.MapJournalRowApi();
        api.MapGroupApi();
        api.MapViolationApi();
        api.MapFeedbackApi();
        api.MapIdentityApi();
        api.MapAppSettingsApi();
        // The fallback lies outside the authorized group and allows anonymous users, so an unknown
        // api path answers 404 instead of 401.
        app.MapFallback("api/{**path}", () => ApiResults.Error(StatusCodes.Status404NotFound, null)).AllowAnonymous();

        return app;
    }
}
