/*
 * Builds the permissions route: AddQueryString leaves a null id out of the query, while
 * loadingOnDemand is always sent as True or False.
 */
using Microsoft.AspNetCore.WebUtilities;

namespace Prirovan.DigitalLabJournal.CrossCutting.Endpoints;

public sealed class PermissionEndpoints
{
    public string GetPermissions(Guid? id, bool loadingOnDemand) =>
        QueryHelpers.AddQueryString("identity/permissions", new Dictionary<string, string?>
        {
            ["id"] = id?.ToString(),
            ["loadingOnDemand"] = loadingOnDemand.ToString()
        });
}
