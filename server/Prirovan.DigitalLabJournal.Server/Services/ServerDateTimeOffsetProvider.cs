/*
 * Gives the current time as local time with its offset.
 */
using Prirovan.DigitalLabJournal.Application.Common.Contracts.Infrastructure.DateAndTime;

namespace Prirovan.DigitalLabJournal.Server.Services;

internal sealed class ServerDateTimeOffsetProvider : IDateTimeOffsetProvider
{
    public DateTimeOffset GetNow() => DateTimeOffset.Now;

    [Obsolete("Please use GetNow, we don't want to use UTC")]
    public long GetUnixTimeMilliseconds() => DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
}
