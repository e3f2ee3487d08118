/*
 * Builds version routes nested under a journal id. The literal segments active and prepared sit
 * where a version id would go, and get, edit and delete share one path told apart by HTTP method;
 * release adds its own segment.
 */
namespace Prirovan.DigitalLabJournal.CrossCutting.Endpoints;

public sealed class VersionEndpoints
{
    public string GetAll(Guid journalId) => $"journals/{journalId}/versions";
    public string Get(Guid journalId, Guid versionId) => $"journals/{journalId}/versions/{versionId}";
    public string GetLatestActiveVersion(Guid journalId) => $"journals/{journalId}/versions/active";
    public string GetPreparedAddJournalVersionRequest(Guid journalId) => $"journals/{journalId}/versions/prepared";
    public string Add(Guid journalId) => $"journals/{journalId}/versions";
    public string ReleaseVersion(Guid journalId, Guid versionId) => $"journals/{journalId}/versions/{versionId}/release";
    public string EditVersion(Guid journalId, Guid versionId) => $"journals/{journalId}/versions/{versionId}";
    public string DeleteVersion(Guid journalId, Guid versionId) => $"journals/{journalId}/versions/{versionId}";
}
