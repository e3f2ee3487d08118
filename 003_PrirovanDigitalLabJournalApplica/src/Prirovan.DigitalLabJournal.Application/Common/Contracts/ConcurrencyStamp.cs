/*
 * Marks an entity that carries a settable string concurrency stamp.
 */
namespace Prirovan.DigitalLabJournal.Application.Common.Contracts;

public interface IConcurrencyStamp
{
    string ConcurrencyStamp { get; set; }
}
