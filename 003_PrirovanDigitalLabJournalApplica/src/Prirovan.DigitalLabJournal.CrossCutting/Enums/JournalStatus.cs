/*
 * Lists the two journal states; their integers 0 and 1 are what JournalEndpoints sends as
 * statuses.
 */
namespace Prirovan.DigitalLabJournal.CrossCutting.Enums;

public enum JournalStatus
{
    Unlocked,
    Locked
}
