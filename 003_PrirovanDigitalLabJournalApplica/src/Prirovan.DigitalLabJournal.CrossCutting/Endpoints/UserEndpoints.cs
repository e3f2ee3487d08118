/*
 * Builds user routes under identity/users with the user id interpolated into the path unencoded;
 * get, update and delete share one path.
 */
namespace Prirovan.DigitalLabJournal.CrossCutting.Endpoints;

public sealed class UserEndpoints
{
    public string GetUsers() => "identity/users";
    public string CreateUser() => "identity/users";
    public string GetUser(string userId) => $"identity/users/{userId}";
    public string UpdateUser(string userId) => $"identity/users/{userId}";
    public string DeleteUser(string userId) => $"identity/users/{userId}";
    public string GrantOrRevokeUserPermissions(string userId) => $"identity/users/{userId}/permissions";

    /// <summary>
    /// The flag is added by plain interpolation rather than AddQueryString, which is enough because
    /// a bool renders only as True or False.
    /// </summary>
    public string GetUserPermissions(string userId, bool loadingOnDemand) =>
        $"identity/users/{userId}/permissions?loadingOnDemand={loadingOnDemand}";
}
