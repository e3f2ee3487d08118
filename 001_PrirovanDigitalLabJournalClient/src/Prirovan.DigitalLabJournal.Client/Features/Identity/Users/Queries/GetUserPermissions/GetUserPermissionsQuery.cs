/*
 * Asks for a user's permissions by user id, with a load-on-demand flag.
 */
namespace Prirovan.DigitalLabJournal.Client.Features.Identity.Users.Queries.GetUserPermissions;

public sealed class GetUserPermissionsQuery
{
    public string UserId { get; set; }
    public bool LoadingOnDemand { get; set; }
}
