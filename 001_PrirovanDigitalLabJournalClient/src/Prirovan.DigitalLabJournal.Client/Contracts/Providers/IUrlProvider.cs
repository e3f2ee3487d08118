/*
 * Exposes the domain and API URL that UrlExtensions.AsAbsolute combines.
 */
namespace Prirovan.DigitalLabJournal.Client.Contracts.Providers;

public interface IUrlProvider
{
    string Domain { get; }
    string ApiUrl { get; }
}
