/*
 * Abstracts the clock so callers read the current time through an injectable provider.
 */
namespace Prirovan.DigitalLabJournal.Application.Common.Contracts.Infrastructure.DateAndTime
{
    public interface IDateTimeOffsetProvider
    {
        DateTimeOffset GetNow();

        [Obsolete("Please use GetNow, we don't want to use UTC")]
        long GetUnixTimeMilliseconds();
    }
}
