/*
 * Abstracts a keyed, typed cache where each Set call supplies its own expiry span.
 */
namespace Prirovan.DigitalLabJournal.Application.Common.Contracts.Infrastructure
{
    public interface ICacheService
    {
        T Get<T>(string key);

        void Set<T>(string key, T value, TimeSpan absoluteExpirationRelativeToNow);

        void Remove(string key);
    }
}
