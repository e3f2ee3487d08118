/*
 * Gives code that depends on IDateTimeOffsetProvider the current local time with its offset. The
 * Unix-milliseconds member throws instead of returning a value.
 */
using Prirovan.DigitalLabJournal.Application.Common.Contracts.Infrastructure.DateAndTime;

namespace Prirovan.DigitalLabJournal.Client.Infrastructure.Provider;

public sealed class ClientDateTimeOffsetProvider : IDateTimeOffsetProvider
{
    public DateTimeOffset GetNow()
    {
        return DateTimeOffset.Now;
    }

    public long GetUnixTimeMilliseconds()
    {
        throw new NotImplementedException("Not supported in Client-Application");
    }
}
