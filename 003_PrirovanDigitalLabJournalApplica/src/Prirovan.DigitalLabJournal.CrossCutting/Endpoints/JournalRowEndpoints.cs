/*
 * Builds relative routes for rows nested under a journal id and a version id; the listing adds an
 * optional creation-time filter.
 */
using System.Globalization;
using Microsoft.AspNetCore.WebUtilities;

namespace Prirovan.DigitalLabJournal.CrossCutting.Endpoints;

public sealed class JournalRowEndpoints
{
    /// <summary>
    /// Shared prefix for every row route, so changing the nesting here moves all five routes
    /// together.
    /// </summary>
    private static string Rows(Guid journalId, Guid versionId) => $"journals/{journalId}/versions/{versionId}/rows";

    /// <summary>
    /// The "O" format keeps the full offset and fractional seconds, and AddQueryString encodes the
    /// offset's '+' so it isn't read as a space; a null createdAfter is dropped, giving the bare
    /// rows route.
    /// </summary>
    public string GetAll(Guid journalId, Guid versionId, DateTimeOffset? createdAfter) =>
        QueryHelpers.AddQueryString(Rows(journalId, versionId), new Dictionary<string, string?>
        {
            ["createdAfter"] = createdAfter?.ToString("O", CultureInfo.InvariantCulture)
        });

    public string Get(Guid journalId, Guid versionId, Guid rowId) => $"{Rows(journalId, versionId)}/{rowId}";
    /// <summary>
    /// The literal last segment sits where a row id would go; the server tells them apart by the
    /// GUID constraint on rowId.
    /// </summary>
    public string GetLastInsertedRow(Guid journalId, Guid versionId) => $"{Rows(journalId, versionId)}/last";
    public string Add(Guid journalId, Guid versionId) => Rows(journalId, versionId);
    public string Edit(Guid journalId, Guid versionId, Guid rowId) => $"{Rows(journalId, versionId)}/{rowId}";
}
