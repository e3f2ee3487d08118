/*
 * Report lifecycle states with implicit values 0 to 3, from Pending to Failed.
 */
namespace Prirovan.DigitalLabJournal.Client.Enums;

public enum ReportStatus
{
    Pending,
    InProgress,
    Completed,
    Failed
}
