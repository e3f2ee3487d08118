/*
 * Builds the client's route strings for journals, versions, rows, groups, violations and account
 * pages. Fixed pages are literal paths, and per-item pages interpolate GUIDs into the path.
 * Filtered or parameterised pages pass through QueryHelpers.AddQueryString, which URL-encodes each
 * value and leaves out any key whose value is null.
 */
using System.Globalization;
using Microsoft.AspNetCore.WebUtilities;

namespace Prirovan.DigitalLabJournal.Client.Helpers;

public sealed class ClientNavigationUrls
{
    public string JournalListPage() => "/journals";
    public string AddJournalPage() => "/journals/add";
    public string DeleteJournalPage(Guid journalId) => $"/journals/{journalId}/delete";
    public string JournalVersionsPage(Guid journalId) => $"/journals/{journalId}/versions";
    public string AddVersionPage(Guid journalId) => $"/journals/{journalId}/versions/add";
    public string EditVersionPage(Guid journalId, Guid versionId) => $"/journals/{journalId}/versions/{versionId}/edit";
    public string DeleteVersionPage(Guid journalId, Guid versionId) => $"/journals/{journalId}/versions/{versionId}/delete";
    public string AddRowPage(Guid journalId) => $"/journals/{journalId}/rows/add";
    /// <summary>
    /// Uses the literal segment "active" where the other row routes put a version id.
    /// </summary>
    public string JournalActiveRowsPage(Guid journalId) => $"/journals/{journalId}/versions/active/rows";
    public string JournalRowsPage(Guid journalId, Guid versionId) => $"/journals/{journalId}/versions/{versionId}/rows";

    public string EditRowPage(Guid journalId, Guid versionId, Guid rowId) =>
        $"/journals/{journalId}/versions/{versionId}/rows/{rowId}/edit";

    public string GroupListPage() => "/groups";
    public string AddGroupPage() => "/groups/add";
    public string EditGroupPage(Guid groupId) => $"/groups/{groupId}/edit";

    /// <summary>
    /// Encodes both names into the journal list's query. For example, "Lab A" and "G1" give
    /// "/journals?department=Lab%20A&amp;group=G1".
    /// </summary>
    public string GroupJournalListPage(string departmentName, string groupName) =>
        QueryHelpers.AddQueryString(JournalListPage(), new Dictionary<string, string?>
        {
            ["department"] = departmentName,
            ["group"] = groupName
        });

    /// <summary>
    /// Each filter is optional, so null values drop out of the query and both null gives plain
    /// "/violations". The bool is lowercased because bool.ToString yields "True" or "False". The
    /// date is formatted invariantly to whole seconds with no zone, so it reads the same under any
    /// client culture.
    /// </summary>
    public string ViolationsBaseUrlListPage(bool? tookCareOf, DateTime? occurrence) =>
        QueryHelpers.AddQueryString("/violations", new Dictionary<string, string?>
        {
            ["tookcareof"] = tookCareOf?.ToString().ToLowerInvariant(),
            ["occurrence"] = occurrence?.ToString("yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture)
        });

    public string LoginPage() => "/account/login";

    /// <summary>
    /// Appends the user name to the login route as "?username=...".
    /// </summary>
    public string Login(string userName) =>
        QueryHelpers.AddQueryString(LoginPage(), new Dictionary<string, string?>
        {
            ["username"] = userName
        });

    /// <summary>
    /// Uses a separate "/account/EmailConfirmed" path, with the same username query as Login.
    /// </summary>
    public string EmailConfirmed(string userName) =>
        QueryHelpers.AddQueryString("/account/EmailConfirmed", new Dictionary<string, string?>
        {
            ["username"] = userName
        });

    public static class Journaldesigner
    {
    }
}
