/*
 * Contract for asking whether the API reached through a named client reports itself healthy.
 */
namespace Prirovan.DigitalLabJournal.Client.Infrastructure.Abstractions.Api;

public interface IApiHealthCheckService
{
    Task<bool> IsHealthy(string clientName);
}
