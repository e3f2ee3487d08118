/*
 * Contract for reading permissions; PermissionsClient sends it as a GET with the query's fields in
 * the URL.
 */
using Prirovan.DigitalLabJournal.Client.Features.Identity.Permissions.Queries.GetPermissions;
using Prirovan.DigitalLabJournal.CrossCutting;

namespace Prirovan.DigitalLabJournal.Client.Contracts.Consumers;

public interface IPermissionsClient
{
    Task<ApiResponseWrapper<GetPermissionsResponse>> GetPermissions(GetPermissionsQuery request);
}
