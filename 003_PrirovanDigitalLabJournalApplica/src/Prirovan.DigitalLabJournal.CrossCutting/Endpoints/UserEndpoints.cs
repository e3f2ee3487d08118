namespace Prirovan.DigitalLabJournal.CrossCutting.Endpoints;

public sealed class UserEndpoints
{
    public string GetUserPermissions(string userId, bool loadingOnDemand) =>
        $"identity/users/{userId}/permissions?loadingOnDemand={loadingOnDemand}";
}
