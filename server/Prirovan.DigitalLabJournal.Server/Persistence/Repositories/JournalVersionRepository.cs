/*
 * Reads, adds, edits, releases and deletes journal versions, with their columns, data types and
 * value ranges loaded. A version is active once it is released and its ValidFrom has been reached;
 * the active version of a journal is the one with the latest ValidFrom, and ties go to the higher
 * VersionIndex.
 */
using Microsoft.EntityFrameworkCore;
using Prirovan.DigitalLabJournal.Application.Database.Abstractions.Journals.Dbo;
using Prirovan.DigitalLabJournal.Application.Database.Abstractions.Journals.Repositories;
using Prirovan.DigitalLabJournal.Application.Temporary.Entities;

namespace Prirovan.DigitalLabJournal.Server.Persistence.Repositories;

internal sealed class JournalVersionRepository(ApplicationDbContext db) : IJournalVersionRepository
{
    /// <summary>
    /// A column's range is loaded both through its data type and directly; AsSplitQuery loads these
    /// collections in separate SQL queries rather than one wide join.
    /// </summary>
    private IQueryable<JournalVersion> Versions => db.Set<JournalVersion>()
        .Include(v => v.Columns).ThenInclude(c => c.DataType).ThenInclude(d => d.ExpectedValueRange)
        .Include(v => v.Columns).ThenInclude(c => c.ExpectedValueRange)
        .AsSplitQuery();

    private IQueryable<JournalVersion> ActiveVersions(DateTimeOffset now) => db.Set<JournalVersion>()
        .Where(v => v.ReleasedOn != null && v.ValidFrom != null && v.ValidFrom <= now);

    public Dictionary<Guid, Guid?> GetJournalIdsWithActiveVersionId(List<Guid> journalIds, DateTimeOffset now)
    {
        // Only four fields are fetched, and after AsEnumerable the grouping and choosing run in
        // memory. For example, versions valid from day 1 and day 10, with now on day 5, leave the
        // day 1 version active.
        var activeVersions = ActiveVersions(now)
            .Where(v => journalIds.Contains(v.JournalId))
            .Select(v => new { v.Id, v.JournalId, v.ValidFrom, v.VersionIndex })
            .AsEnumerable()
            .GroupBy(v => v.JournalId)
            .ToDictionary(g => g.Key, g => g.OrderByDescending(v => v.ValidFrom).ThenByDescending(v => v.VersionIndex).First().Id);

        // Every distinct requested id gets an entry, which is null when the journal has no active
        // version.
        return journalIds.Distinct().ToDictionary(id => id, id => activeVersions.TryGetValue(id, out var versionId) ? versionId : (Guid?)null);
    }

    public IJournalVersionDbObject? GetLastActiveVersionOfJournal(Guid journalId, DateTimeOffset now)
    {
        // Makes the same choice in SQL for a single journal and reads only the id; Get then loads
        // the full version.
        var versionId = ActiveVersions(now)
            .Where(v => v.JournalId == journalId)
            .OrderByDescending(v => v.ValidFrom).ThenByDescending(v => v.VersionIndex)
            .Select(v => (Guid?)v.Id)
            .FirstOrDefault();

        return versionId is null ? null : Get(versionId.Value);
    }

    public IReadOnlyList<IJournalVersionDbObject> GetAll(Guid journalId) =>
        Versions.Where(v => v.JournalId == journalId).OrderBy(v => v.VersionIndex).ToList();

    public IReadOnlyList<IJournalVersionDbObject> GetAll(List<Guid> versionIds) =>
        Versions.Where(v => versionIds.Contains(v.Id)).OrderBy(v => v.VersionIndex).ToList();

    public IJournalVersionDbObject? Get(Guid versionId) => Versions.FirstOrDefault(v => v.Id == versionId);

    /// <summary>
    /// The highest VersionIndex, whether that version is released or not.
    /// </summary>
    public IJournalVersionDbObject? GetLatestVersion(Guid journalId) =>
        Versions.Where(v => v.JournalId == journalId).OrderByDescending(v => v.VersionIndex).FirstOrDefault();

    public IJournalVersionDbObject? GetVersion(Guid journalId, Guid versionId) =>
        Versions.FirstOrDefault(v => v.JournalId == journalId && v.Id == versionId);

    /// <summary>
    /// The nullable cast makes Max return null instead of throwing when there are no versions, and
    /// that null becomes 0; indexes 1, 2 and 3 give 3.
    /// </summary>
    public int GetLatestVersionIndex(Guid journalId) =>
        db.Set<JournalVersion>().Where(v => v.JournalId == journalId).Max(v => (int?)v.VersionIndex) ?? 0;

    public IJournalVersionDbObject GetInstance() => new JournalVersion { Id = Guid.NewGuid() };

    public IJournalVersionDbObject Add(IJournalVersionDbObject version)
    {
        var entity = (JournalVersion)version;
        entity.SyncColumns();
        db.Add(entity);
        db.SaveChanges();
        // Reloaded through Get so the returned version comes back with its columns, data types and
        // ranges loaded.
        return Get(entity.Id)!;
    }

    public IJournalVersionDbObject Edit(IJournalVersionDbObject version)
    {
        var entity = (JournalVersion)version;
        entity.SyncColumns();
        db.SaveChanges();
        return Get(entity.Id)!;
    }

    /// <summary>
    /// Only saves, so the release fields the caller set on the tracked version are what get
    /// written.
    /// </summary>
    public void ReleaseVersion(IJournalVersionDbObject version) => db.SaveChanges();

    public void DeleteVersion(IJournalVersionDbObject version)
    {
        db.Remove(version);
        db.SaveChanges();
    }

    public DateTimeOffset? GetMaxValidFrom(Guid journalId) => GetMaxValidFrom(journalId, Guid.Empty);

    /// <summary>
    /// Only released versions count; Max over nullable values skips nulls and returns null when
    /// nothing is left.
    /// </summary>
    public DateTimeOffset? GetMaxValidFrom(Guid journalId, Guid excludedVersionId) =>
        db.Set<JournalVersion>()
            .Where(v => v.JournalId == journalId && v.Id != excludedVersionId && v.ReleasedOn != null)
            .Select(v => v.ValidFrom)
            .AsEnumerable()
            .Max();

    /// <summary>
    /// True when the journal has a version whose ReleasedOn is unset.
    /// </summary>
    public bool CheckJournalHasOnReleasedVersion(Guid journalId) =>
        db.Set<JournalVersion>().Any(v => v.JournalId == journalId && v.ReleasedOn == null);
}
