/*
 * Settable version of a journal with an index, description, execution interval, validity start,
 * notification lead in days, two display flags, release user and time, and its column list.
 */
namespace Prirovan.DigitalLabJournal.Application.Database.Abstractions.Journals.Dbo;

public interface IJournalVersionDbObject
{
    Guid? Id { get; }
    Guid JournalId { get; set; }
    int VersionIndex { get; set; }
    string? Description { get; set; }
    string? ExecutionInterval { get; set; }
    DateTimeOffset? ValidFrom { get; set; }
    int? PreIntervalNotificationInDays { get; set; }
    bool RedirectAfterAddRow { get; set; }
    bool ShowLastInsertedRow { get; set; }
    Guid? ReleasedById { get; set; }
    DateTimeOffset? ReleasedOn { get; set; }
    List<IJournalColumnDbObject> Columns { get; }
}
