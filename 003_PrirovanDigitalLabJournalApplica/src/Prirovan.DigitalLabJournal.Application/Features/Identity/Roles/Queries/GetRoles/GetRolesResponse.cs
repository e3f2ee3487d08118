/*
 * Wraps one page of RoleItem entries returned by the roles list query.
 */
using Prirovan.DigitalLabJournal.Application.Common.Models;

namespace Prirovan.DigitalLabJournal.Application.Features.Identity.Roles.Queries.GetRoles;

public sealed class GetRolesResponse
{
    public PagedList<RoleItem> Roles { get; set; }

    public GetRolesResponse()
    {
    }
}
