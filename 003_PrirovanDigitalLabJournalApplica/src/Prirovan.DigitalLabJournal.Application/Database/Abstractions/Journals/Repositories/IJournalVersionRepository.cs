/*
 * Reads versions by journal, by ids, singly or as the latest one with its index, and the active
 * version as of a given time, for one journal or as a map from each journal id to a nullable
 * version id. It adds, edits, releases and deletes versions, returns a journal's latest ValidFrom
 * with or without one excluded version, and answers CheckJournalHasOnReleasedVersion.
 */
using Prirovan.DigitalLabJournal.Application.Database.Abstractions.Journals.Dbo;

namespace Prirovan.DigitalLabJournal.Application.Database.Abstractions.Journals.Repositories;

public interface IJournalVersionRepository
{
    Dictionary<Guid, Guid?> GetJournalIdsWithActiveVersionId(List<Guid> journalIds, DateTimeOffset now);
    IJournalVersionDbObject? GetLastActiveVersionOfJournal(Guid journalId, DateTimeOffset now);
    IReadOnlyList<IJournalVersionDbObject> GetAll(Guid journalId);
    IReadOnlyList<IJournalVersionDbObject> GetAll(List<Guid> versionIds);
    IJournalVersionDbObject? Get(Guid versionId);
    IJournalVersionDbObject? GetLatestVersion(Guid journalId);
    IJournalVersionDbObject? GetVersion(Guid journalId, Guid versionId);
    int GetLatestVersionIndex(Guid journalId);
    IJournalVersionDbObject GetInstance();
    IJournalVersionDbObject Add(IJournalVersionDbObject version);
    IJournalVersionDbObject Edit(IJournalVersionDbObject version);
    void ReleaseVersion(IJournalVersionDbObject version);
    void DeleteVersion(IJournalVersionDbObject version);
    DateTimeOffset? GetMaxValidFrom(Guid journalId);
    DateTimeOffset? GetMaxValidFrom(Guid journalId, Guid excludedVersionId);
    bool CheckJournalHasOnReleasedVersion(Guid journalId);
}
