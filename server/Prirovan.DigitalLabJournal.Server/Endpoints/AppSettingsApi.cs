/*
 * Maps reading and updating of token and file storage settings, each as a MediatR query or command
 * whose result ToHttpResult turns into a response. The group requires the administrator role that
 * DatabaseSeeder names, so all four routes share one role check.
 */
using MediatR;
using Prirovan.DigitalLabJournal.Application.Features.AppSettings.Commands.UpdateSettings.UpdateFileStorageSettings;
using Prirovan.DigitalLabJournal.Application.Features.AppSettings.Commands.UpdateSettings.UpdateTokenSettings;
using Prirovan.DigitalLabJournal.Application.Features.AppSettings.Queries.GetSettings.GetFileStorageSettings;
using Prirovan.DigitalLabJournal.Application.Features.AppSettings.Queries.GetSettings.GetTokenSettings;
using Prirovan.DigitalLabJournal.Server.Persistence;
using Prirovan.DigitalLabJournal.Server.Web;

namespace Prirovan.DigitalLabJournal.Server.Endpoints;

/// <summary>Routes of <see cref="CrossCutting.Endpoints.AppSettingsEndpoints"/>; for administrators only.</summary>
internal static class AppSettingsApi
{
    public static IEndpointRouteBuilder MapAppSettingsApi(this IEndpointRouteBuilder api)
    {
        // The group prefix gives appsettings/token and appsettings/filestorage, and each path is
        // shared by its GET and PUT.
        var settings = api.MapGroup("appsettings").RequireAuthorization(policy => policy.RequireRole(DatabaseSeeder.AdministratorRoleName));

        // Reads send a new empty query; updates bind their command from the JSON body.
        settings.MapGet("token", (ISender sender) => sender.Send(new GetTokenSettingsQuery()).ToHttpResult());
        settings.MapPut("token", (UpdateTokenSettingsCommand command, ISender sender) => sender.Send(command).ToHttpResult());
        settings.MapGet("filestorage", (ISender sender) => sender.Send(new GetFileStorageSettingsQuery()).ToHttpResult());
        settings.MapPut("filestorage", (UpdateFileStorageSettingsCommand command, ISender sender) => sender.Send(command).ToHttpResult());

        return api;
    }
}
