/*
 * Carries the new status requested for a journal.
 */
namespace Prirovan.DigitalLabJournal.Application.Journals;

using Prirovan.DigitalLabJournal.CrossCutting.Enums;

public sealed record UpdateJournalStatusApiRequest
{
    public JournalStatus Status { get; set; }
}
