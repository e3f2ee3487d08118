/*
 * Records a violation for a journal version: its occurrence, description, whether it was handled,
 * the reason or action taken, and who updated it last and when.
 */
using Prirovan.DigitalLabJournal.Application.Database.Abstractions.Journals.Dbo;

namespace Prirovan.DigitalLabJournal.Application.Temporary.Entities;

public class ViolationInterval : IViolationDbObject
{
    public Guid Id { get; set; }
    public Guid VersionId { get; set; }
    public DateTimeOffset Occurrence { get; set; }
    public string? Description { get; set; }
    public bool TookCareOfThis { get; set; }
    public string? ReasonAction { get; set; }
    public Guid? UpdatedById { get; set; }
    public DateTimeOffset? UpdatedOn { get; set; }

    Guid? IViolationDbObject.Id => Id;
}
