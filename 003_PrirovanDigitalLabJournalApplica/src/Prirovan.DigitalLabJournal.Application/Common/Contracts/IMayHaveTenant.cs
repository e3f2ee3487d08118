/*
 * Marks an entity whose tenant id is optional.
 */
namespace Prirovan.DigitalLabJournal.Application.Common.Contracts;

public interface IMayHaveTenant
{
    Guid? TenantId { get; set; }
}
