/*
 * Builds violation routes; the listing's filters are all optional query values, and reason edits
 * come in a per-violation form and a form with no id.
 */
using System.Globalization;
using Microsoft.AspNetCore.WebUtilities;

namespace Prirovan.DigitalLabJournal.CrossCutting.Endpoints;

public sealed class ViolationEndpoints
{
    /// <summary>
    /// Each null filter is dropped, so no arguments give the bare violations route; a set flag is
    /// sent as True or False and the time in round-trip "O" format.
    /// </summary>
    public string GetAll(bool? tookCareOf, Guid? versionId, DateTimeOffset? occurrenceAfter) =>
        QueryHelpers.AddQueryString("violations", new Dictionary<string, string?>
        {
            ["tookCareOf"] = tookCareOf?.ToString(),
            ["versionId"] = versionId?.ToString(),
            ["occurrenceAfter"] = occurrenceAfter?.ToString("O", CultureInfo.InvariantCulture)
        });

    public string Get(Guid violationId) => $"violations/{violationId}";
    public string DeleteReason(Guid violationId) => $"violations/{violationId}/reason";
    public string EditReason(Guid violationId) => $"violations/{violationId}/reason";
    public string EditReason() => "violations/reason";
}
