/*
 * Reads violation intervals by optional filters or by ids, and saves changes made to them.
 */
using Prirovan.DigitalLabJournal.Application.Database.Abstractions.Journals.Dbo;
using Prirovan.DigitalLabJournal.Application.Database.Abstractions.Journals.Repositories;
using Prirovan.DigitalLabJournal.Application.Temporary.Entities;

namespace Prirovan.DigitalLabJournal.Server.Persistence.Repositories;

internal sealed class ViolationRepository(ApplicationDbContext db) : IViolationRepository
{
    public IReadOnlyList<IViolationDbObject> GetAll(bool? tookCareOf, Guid? versionId, DateTimeOffset? occurrenceAfter, IEnumerable<Guid> violationIds)
    {
        var ids = violationIds.ToList();
        // Each filter that is given narrows the query, and all of them combine with AND; a null
        // filter is skipped.
        var violations = db.Set<ViolationInterval>().AsQueryable();

        if (tookCareOf is not null)
        {
            violations = violations.Where(v => v.TookCareOfThis == tookCareOf);
        }

        if (versionId is not null)
        {
            violations = violations.Where(v => v.VersionId == versionId);
        }

        if (occurrenceAfter is not null)
        {
            // An occurrence exactly at occurrenceAfter is included.
            violations = violations.Where(v => v.Occurrence >= occurrenceAfter);
        }

        // An empty id list applies no id filter here, whereas GetAll(ids) below returns nothing
        // for an empty list.
        if (ids.Count > 0)
        {
            violations = violations.Where(v => ids.Contains(v.Id));
        }

        // The newest occurrence comes first.
        return violations.OrderByDescending(v => v.Occurrence).ToList();
    }

    public IReadOnlyList<IViolationDbObject> GetAll(IEnumerable<Guid> violationIds)
    {
        var ids = violationIds.ToList();
        return db.Set<ViolationInterval>().Where(v => ids.Contains(v.Id)).ToList();
    }

    public IViolationDbObject? Get(Guid violationId) => db.Set<ViolationInterval>().Find(violationId);

    /// <summary>
    /// Both Edit overloads only commit the context, so changes already made to tracked violations
    /// are written and nothing is attached.
    /// </summary>
    public void Edit(IViolationDbObject violation) => db.SaveChanges();

    public void Edit(IEnumerable<IViolationDbObject> violations) => db.SaveChanges();
}
