/*
 * Resolves localized text for a caller-supplied resource key.
 */
namespace Prirovan.DigitalLabJournal.Application.Common.Contracts.Infrastructure
{
    public interface ILocalizationService
    {
        string GetString(string key);
    }
}
