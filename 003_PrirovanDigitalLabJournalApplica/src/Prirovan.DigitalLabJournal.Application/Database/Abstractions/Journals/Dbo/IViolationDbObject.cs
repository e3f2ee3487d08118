/*
 * Recorded violation of a journal version at a point in time; only the handling flag, reason text
 * and update user and time are settable.
 */
namespace Prirovan.DigitalLabJournal.Application.Database.Abstractions.Journals.Dbo;

public interface IViolationDbObject
{
    Guid? Id { get; }
    Guid VersionId { get; }
    DateTimeOffset Occurrence { get; }
    string? Description { get; }
    bool TookCareOfThis { get; set; }
    string? ReasonAction { get; set; }
    Guid? UpdatedById { get; set; }
    DateTimeOffset? UpdatedOn { get; set; }
}
