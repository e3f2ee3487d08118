/*
 * Supplies the current access token, or null when there is none.
 */
namespace Prirovan.DigitalLabJournal.Client.Contracts.Providers;

public interface IAccessTokenProvider
{
    Task<string?> GetAccessToken();
}
