using Prirovan.DigitalLabJournal.Client.Features.Identity.Users.Queries.GetUserPermissions;
using Prirovan.DigitalLabJournal.CrossCutting;

namespace Prirovan.DigitalLabJournal.Client.Contracts.Consumers;

public interface IUsersClient
{
    Task<ApiResponseWrapper<GetUserPermissionsResponse>> GetUserPermissions(GetUserPermissionsQuery request);
}
