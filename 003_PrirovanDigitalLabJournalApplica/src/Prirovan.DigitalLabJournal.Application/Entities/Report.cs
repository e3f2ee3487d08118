/*
 * An entity that carries only a Guid identifier.
 */
namespace Prirovan.DigitalLabJournal.Application.Entities;

public class Report
{
    public Guid Id { get; set; }
}
