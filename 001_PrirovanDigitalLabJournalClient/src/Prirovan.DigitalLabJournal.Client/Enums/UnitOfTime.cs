/*
 * Time units with explicit values 0 to 3, so stored ints keep their meaning.
 */
namespace Prirovan.DigitalLabJournal.Client.Enums;

public enum UnitOfTime
{
    Minutes = 0,
    Hours = 1,
    Days = 2,
    Month = 3
}
