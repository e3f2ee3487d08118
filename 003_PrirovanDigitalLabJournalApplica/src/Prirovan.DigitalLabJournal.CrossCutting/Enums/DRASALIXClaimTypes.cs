/*
 * Lists the custom claim types for a department id and a required password change.
 */
namespace Prirovan.DigitalLabJournal.CrossCutting.Enums;

public enum DRASALIXClaimTypes
{
    DepartmentId,
    MustChangePassword
}
