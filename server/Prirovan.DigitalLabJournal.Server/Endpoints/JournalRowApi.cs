/*
 * Maps journal row routes onto JournalRowsManager. Listing needs Rows.View, and adding and editing
 * need Rows.Create and Rows.Edit. The last-row and single-row reads accept either View or the
 * matching write permission through a claim check, so writers can read what they write.
 */
using Prirovan.DigitalLabJournal.Application.Common.Managers;
using Prirovan.DigitalLabJournal.Application.JournalRows;
using Prirovan.DigitalLabJournal.Application.JournalRows.AddJournalRow;
using Prirovan.DigitalLabJournal.Application.JournalRows.EditJournalRow;
using Prirovan.DigitalLabJournal.Server.Web;

namespace Prirovan.DigitalLabJournal.Server.Endpoints;

/// <summary>Routes of <see cref="CrossCutting.Endpoints.JournalRowEndpoints"/>.</summary>
internal static class JournalRowApi
{
    private const string Rows = "journals/{journalId:guid}/versions/{versionId:guid}/rows";

    public static IEndpointRouteBuilder MapJournalRowApi(this IEndpointRouteBuilder api)
    {
        // createdAfter is optional and binds from the round-trip text JournalRowEndpoints sends;
        // like the other reads here, this handler takes only versionId from the path.
        api.MapGet(Rows, (Guid versionId, DateTimeOffset? createdAfter, JournalRowsManager manager) =>
            manager.GetVersionRows(versionId, createdAfter).ToHttpResult()).RequireAuthorization("Permissions.Rows.View");
        // RequireClaim with several values passes when a permissions claim equals any one of them,
        // so Rows.Create alone lets a user read the last inserted row.
        api.MapGet($"{Rows}/last", (Guid versionId, JournalRowsManager manager) => manager.GetLastInsertedRow(versionId).ToHttpResult())
            .RequireAuthorization(policy => policy.RequireClaim(ApplicationUserManager.PermissionsClaimType, "Permissions.Rows.View", "Permissions.Rows.Create"));
        // Likewise, Rows.Edit alone is enough to read a single row.
        api.MapGet($"{Rows}/{{rowId:guid}}", (Guid rowId, JournalRowsManager manager) => manager.GetRow(rowId).ToHttpResult())
            .RequireAuthorization(policy => policy.RequireClaim(ApplicationUserManager.PermissionsClaimType, "Permissions.Rows.View", "Permissions.Rows.Edit"));
        api.MapPost(Rows, (AddJournalRowApiRequest request, JournalRowsManager manager) => manager.AddRow(request).ToHttpResult())
            .RequireAuthorization("Permissions.Rows.Create");
        // The handler binds neither path id; the row to edit comes from the body.
        api.MapPut($"{Rows}/{{rowId:guid}}", (EditJournalRowApiRequest request, JournalRowsManager manager) => manager.EditRow(request).ToHttpResult())
            .RequireAuthorization("Permissions.Rows.Edit");

        return api;
    }
}
