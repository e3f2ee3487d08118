/*
 * Contract for user administration, implemented by UsersClient. GetUser and DeleteUser take a raw
 * id string, while the other calls take a query or command object. UpdateUser and
 * GrantOrRevokeUserPermissions read the user id from that object.
 */
using Prirovan.DigitalLabJournal.Application.Features.Identity.Users.Commands.CreateUser;
using Prirovan.DigitalLabJournal.Application.Features.Identity.Users.Commands.GrantOrRevokeUserPermissions;
using Prirovan.DigitalLabJournal.Application.Features.Identity.Users.Commands.UpdateUser;
using Prirovan.DigitalLabJournal.Application.Features.Identity.Users.Queries.GetUserForEdit;
using Prirovan.DigitalLabJournal.Application.Features.Identity.Users.Queries.GetUsers;
using Prirovan.DigitalLabJournal.Client.Features.Identity.Users.Queries.GetUserPermissions;
using Prirovan.DigitalLabJournal.CrossCutting;

namespace Prirovan.DigitalLabJournal.Client.Contracts.Consumers;

public interface IUsersClient
{
    Task<ApiResponseWrapper<GetUserPermissionsResponse>> GetUserPermissions(GetUserPermissionsQuery request);
    /// <summary>
    /// Returns the whole list at once, with no paging arguments.
    /// </summary>
    Task<ApiResponseWrapper<List<UserItem>>> GetUsers();
    Task<ApiResponseWrapper<CreateUserResponse>> CreateUser(CreateUserCommand request);
    Task<ApiResponseWrapper<GetUserForEditResponse>> GetUser(string userId);
    Task<ApiResponseWrapper<string>> UpdateUser(UpdateUserCommand request);
    Task<ApiResponseWrapper<string>> DeleteUser(string userId);
    Task<ApiResponseWrapper<string>> GrantOrRevokeUserPermissions(GrantOrRevokeUserPermissionsCommand request);
}
