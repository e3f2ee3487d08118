/*
 * Implements IReportsClient, which declares no members, so this class has none.
 */
using Prirovan.DigitalLabJournal.Client.Contracts.Consumers;

namespace Prirovan.DigitalLabJournal.Client.Consumers;

public sealed class ReportsClient : IReportsClient
{
}
