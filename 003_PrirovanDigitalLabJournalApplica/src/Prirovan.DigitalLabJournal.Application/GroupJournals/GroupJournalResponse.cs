/*
 * API output for one group-journal link: its Id and the optional linked journal details.
 */
using Prirovan.DigitalLabJournal.Application.Journals;

namespace Prirovan.DigitalLabJournal.Application.GroupJournals;
public sealed class GroupJournalResponse
{
    public Guid Id { get; set; }

    public JournalResponse? Journal { get; set; }
}
