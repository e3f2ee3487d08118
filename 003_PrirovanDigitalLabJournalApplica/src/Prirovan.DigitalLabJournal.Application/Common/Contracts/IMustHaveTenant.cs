/*
 * Marks an entity whose tenant id is a required, non-nullable Guid.
 */
namespace Prirovan.DigitalLabJournal.Application.Common.Contracts;

public interface IMustHaveTenant
{
    Guid TenantId { get; set; }
}
