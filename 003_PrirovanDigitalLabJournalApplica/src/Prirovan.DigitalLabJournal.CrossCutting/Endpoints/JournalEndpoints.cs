/*
 * Builds relative journal routes. The listing carries its filters as a query string, and the other
 * routes put the journal id in the path under the shared journals prefix.
 */
using Microsoft.AspNetCore.WebUtilities;
using Prirovan.DigitalLabJournal.CrossCutting.Enums;

namespace Prirovan.DigitalLabJournal.CrossCutting.Endpoints;

public sealed class JournalEndpoints
{
    private const string Journals = "journals";

    public string GetAll(IEnumerable<JournalStatus>? statuses, string? groupName, string? departmentName)
    {
        // Each status becomes its own repeated statuses pair holding the enum's integer, so
        // Unlocked and Locked give statuses=0&statuses=1; a null collection adds no pairs.
        var query = (statuses ?? []).Select(status => new KeyValuePair<string, string?>("statuses", ((int)status).ToString()))
            .Append(new("groupName", groupName))
            .Append(new("departmentName", departmentName));

        // AddQueryString URL-encodes the values and skips pairs whose value is null, so a missing
        // group or department name is left out, while an empty string is still sent.
        return QueryHelpers.AddQueryString(Journals, query);
    }

    public string Get(Guid id) => $"{Journals}/{id}";
    public string Add() => Journals;
    public string UpdateStatus(Guid id) => $"{Journals}/{id}/status";
    public string Delete(Guid id) => $"{Journals}/{id}";
}
