/*
 * Records one edit of a journal cell: reason, editor, edit time and the previous value as
 * invariant-culture text.
 */
using Prirovan.DigitalLabJournal.Application.Database.Abstractions.Journals.Dbo;

namespace Prirovan.DigitalLabJournal.Application.Temporary.Entities;

public class JournalRowValueHistory : IJournalRowValueHistoryDbObject
{
    public Guid Id { get; set; }
    public string Reason { get; set; } = string.Empty;
    public Guid EditById { get; set; }
    public DateTimeOffset EditOn { get; set; }
    public string? PreviousValue { get; set; }
}
