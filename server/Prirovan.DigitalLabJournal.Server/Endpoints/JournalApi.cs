/*
 * Maps journal, version and data type routes onto their managers. Journal and version reads need
 * no specific permission, except the prepared-version read, while each change requires the
 * matching Permissions.Journals or Permissions.Versions policy. Version routes share one template
 * carrying journalId and versionId, but several handlers bind only one of those ids or only the
 * body.
 */
using Prirovan.DigitalLabJournal.Application.DataTypes;
using Prirovan.DigitalLabJournal.Application.Journals;
using Prirovan.DigitalLabJournal.Application.JournalVersions;
using Prirovan.DigitalLabJournal.Application.JournalVersions.AddJournalVersion;
using Prirovan.DigitalLabJournal.Application.JournalVersions.EditJournalVersion;
using Prirovan.DigitalLabJournal.CrossCutting.Enums;
using Prirovan.DigitalLabJournal.Server.Web;

namespace Prirovan.DigitalLabJournal.Server.Endpoints;

/// <summary>Routes of <see cref="CrossCutting.Endpoints.JournalEndpoints"/>, <see cref="CrossCutting.Endpoints.VersionEndpoints"/>
/// and <see cref="CrossCutting.Endpoints.DataTypeEndpoints"/>.</summary>
internal static class JournalApi
{
    /// <summary>
    /// Version route template; the :guid constraint on versionId leaves active and prepared to
    /// their literal routes.
    /// </summary>
    private const string Versions = "journals/{journalId:guid}/versions";

    public static IEndpointRouteBuilder MapJournalApi(this IEndpointRouteBuilder api)
    {
        // Repeated statuses values bind to an enum array, which also accepts the integers
        // JournalEndpoints sends; a missing array becomes an empty collection and missing names
        // become empty strings, not null.
        api.MapGet("journals", (JournalStatus[]? statuses, string? groupName, string? departmentName, JournalsManager manager) =>
            manager.GetAllJournals([.. statuses ?? []], groupName ?? string.Empty, departmentName ?? string.Empty).ToHttpResult());
        api.MapGet("journals/{journalId:guid}", (Guid journalId, JournalsManager manager) => manager.GetJournal(journalId).ToHttpResult());
        api.MapPost("journals", (AddJournalApiRequest request, JournalsManager manager) => manager.AddJournal(request).ToHttpResult())
            .RequireAuthorization("Permissions.Journals.Create");
        // The journal id comes from the path and the new status from the body, and both are handed
        // to the manager.
        api.MapPut("journals/{journalId:guid}/status", (Guid journalId, UpdateJournalStatusApiRequest request, JournalsManager manager) =>
            manager.UpdateStatus(journalId, request).ToHttpResult()).RequireAuthorization("Permissions.Journals.Edit");
        api.MapDelete("journals/{journalId:guid}", (Guid journalId, JournalsManager manager) => manager.Delete(journalId).ToHttpResult())
            .RequireAuthorization("Permissions.Journals.Delete");

        api.MapGet(Versions, (Guid journalId, JournalVersionManager manager) => manager.GetAllVersions(journalId).ToHttpResult());
        api.MapGet($"{Versions}/active", (Guid journalId, JournalVersionManager manager) => manager.GetLatestActiveVersion(journalId).ToHttpResult());
        // Unlike the other version reads, this one requires Versions.Create.
        api.MapGet($"{Versions}/prepared", (Guid journalId, JournalVersionManager manager) =>
            manager.GetPreparedAddJournalVersionRequest(journalId).ToHttpResult()).RequireAuthorization("Permissions.Versions.Create");
        // Only versionId is bound, so the version is looked up by its own id and the path's
        // journalId only selects the route.
        api.MapGet($"{Versions}/{{versionId:guid}}", (Guid versionId, JournalVersionManager manager) => manager.GetVersion(versionId).ToHttpResult());
        // The path's journalId isn't bound; the body alone describes the new version, as it does
        // for edit below.
        api.MapPost(Versions, (AddJournalVersionApiRequest request, JournalVersionManager manager) => manager.Add(request).ToHttpResult())
            .RequireAuthorization("Permissions.Versions.Create");
        // Release and delete pass both path ids to the manager, unlike get and edit.
        api.MapPut($"{Versions}/{{versionId:guid}}/release", (Guid journalId, Guid versionId, JournalVersionManager manager) =>
            manager.Release(journalId, versionId).ToHttpResult()).RequireAuthorization("Permissions.Versions.Release");
        api.MapPut($"{Versions}/{{versionId:guid}}", (EditJournalVersionApiRequest request, JournalVersionManager manager) => manager.Edit(request).ToHttpResult())
            .RequireAuthorization("Permissions.Versions.Edit");
        api.MapDelete($"{Versions}/{{versionId:guid}}", (Guid journalId, Guid versionId, JournalVersionManager manager) =>
            manager.DeleteVersion(journalId, versionId).ToHttpResult()).RequireAuthorization("Permissions.Versions.Delete");

        // The data type list sits outside the journal paths and needs no specific permission.
        api.MapGet("datatypes", (DataTypeManager manager) => manager.GetAll().ToHttpResult());

        return api;
    }
}
