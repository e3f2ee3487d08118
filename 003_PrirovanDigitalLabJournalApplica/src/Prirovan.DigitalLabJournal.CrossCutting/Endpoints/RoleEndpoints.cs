/*
 * Builds role routes under identity/roles; the role id is a string placed into the path by plain
 * interpolation, so it isn't URL-encoded.
 */
using Microsoft.AspNetCore.WebUtilities;

namespace Prirovan.DigitalLabJournal.CrossCutting.Endpoints;

public sealed class RoleEndpoints
{
    public string GetRoles() => "identity/roles";
    public string CreateRole() => "identity/roles";
    public string GetRole(string roleId) => $"identity/roles/{roleId}";
    public string UpdateRole(string roleId) => $"identity/roles/{roleId}";

    /// <summary>
    /// permissionId is dropped when null; loadingOnDemand is always sent, as True or False.
    /// </summary>
    public string GetRolePermissions(string roleId, Guid? permissionId, bool loadingOnDemand) =>
        QueryHelpers.AddQueryString($"identity/roles/{roleId}/permissions", new Dictionary<string, string?>
        {
            ["permissionId"] = permissionId?.ToString(),
            ["loadingOnDemand"] = loadingOnDemand.ToString()
        });
}
