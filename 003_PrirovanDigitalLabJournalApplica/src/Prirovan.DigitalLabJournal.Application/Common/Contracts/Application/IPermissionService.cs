/*
 * Contract for reading permissions per query, in full, or for one user minus excluded ones. Only
 * the per-user lookup returns a bare list rather than a Result.
 */
namespace Prirovan.DigitalLabJournal.Application.Common.Contracts.Application;

using Common.Models;

using Entities.Identity;

using Features.Identity.Permissions.Queries.GetPermissions;

public interface IPermissionService
{
    Task<Result<GetPermissionsResponse>> GetPermissionsOnDemand(GetPermissionsQuery request);
    
    Task<Result<GetPermissionsResponse>> GetAllPermissions();
    
    Task<List<PermissionItem>> GetUserPermissionsExceptExcluded(DrasalixUser user);
}
