/*
 * Builds relative routes for groups; get, edit and delete share one groups/{id} path and list and
 * add share groups, so only the HTTP method the caller uses tells them apart.
 */
namespace Prirovan.DigitalLabJournal.CrossCutting.Endpoints;

public sealed class GroupEndpoints
{
    public string GetAll() => "groups";
    public string Get(Guid groupId) => $"groups/{groupId}";
    public string Add() => "groups";
    public string Edit(Guid groupId) => $"groups/{groupId}";
    public string Delete(Guid groupId) => $"groups/{groupId}";
}
