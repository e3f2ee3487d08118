/*
 * Read-only view of a journal returned by the journal operations, with its lock state, edit and
 * delete flags, and a nested block of data gathered from departments and versions. The lock state
 * and the active-version flag are computed from the stored values.
 */
#region

using Prirovan.DigitalLabJournal.CrossCutting.Enums;

#endregion

namespace Prirovan.DigitalLabJournal.Application.Journals;

public sealed record JournalResponse
{
    public JournalResponse()
    {
        // The nested object is created here because its setter is private. The mapper fills it
        // with a nested initializer, which needs an existing instance.
        AggregatedData = new Aggregated();
    }

    public Guid Id { get; set; }

    public string? Name { get; set; }

    public string? QMCode { get; set; }

    public DateTimeOffset? LockedOn { get; set; }

    public Guid? LockedById { get; set; }

    public string? LockedByName { get; set; }

    public Guid DepartmentId { get; set; }

    /// <summary>
    /// A journal counts as locked exactly when it has a lock time. LockedById plays no part in
    /// this.
    /// </summary>
    public bool IsLocked => LockedOn.HasValue;

    public bool EditableJournal { get; set; }

    public bool DeletableJournal { get; set; }

    public Aggregated AggregatedData { get; private set; }

    public sealed class Aggregated
    {
        public string? DepartmentName { get; set; }

        public Guid? ActiveVersionId { get; set; }

        public bool HasActiveVersion => ActiveVersionId != null;
    }
}
