/*
 * One entered row of a journal version, with its creator, creation time and cell values.
 */
namespace Prirovan.DigitalLabJournal.Application.Database.Abstractions.Journals.Dbo;

public interface IJournalRowDbObject
{
    Guid? Id { get; }
    Guid VersionId { get; set; }
    Guid CreatedById { get; set; }
    DateTimeOffset CreatedOn { get; set; }
    ICollection<IJournalRowValueDbObject> JournalRowValues { get; }
}
