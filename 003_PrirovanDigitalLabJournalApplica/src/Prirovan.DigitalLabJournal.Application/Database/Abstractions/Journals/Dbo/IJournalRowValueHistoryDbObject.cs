/*
 * Edit record holding a reason, the editing user's id and the edit time.
 */
namespace Prirovan.DigitalLabJournal.Application.Database.Abstractions.Journals.Dbo;

public interface IJournalRowValueHistoryDbObject
{
    string Reason { get; set; }
    Guid EditById { get; set; }
    DateTimeOffset EditOn { get; set; }
}
