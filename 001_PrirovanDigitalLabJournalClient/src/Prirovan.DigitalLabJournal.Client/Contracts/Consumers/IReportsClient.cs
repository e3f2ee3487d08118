/*
 * Empty contract that ReportsClient implements; it declares no operations.
 */
namespace Prirovan.DigitalLabJournal.Client.Contracts.Consumers;

public interface IReportsClient
{
}
