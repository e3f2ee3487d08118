/*
 * Asynchronously stores, reads and removes a single return URL.
 */
namespace Prirovan.DigitalLabJournal.Client.Contracts.Providers;

public interface IReturnUrlProvider
{
    Task<string> GetReturnUrl();
    Task SetReturnUrl(string returnUrl);
    Task RemoveReturnUrl();
}
