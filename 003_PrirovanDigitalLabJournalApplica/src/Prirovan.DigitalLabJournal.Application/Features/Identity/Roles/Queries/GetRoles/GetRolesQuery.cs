/*
 * Handles a MediatR query that returns one page of roles from ApplicationRoleManager, optionally
 * filtered by search text and sorted. Handle narrows the role query and applies ordering. It
 * projects each role to RoleItem and pages the result with the request's page number and rows per
 * page. The page is wrapped in GetRolesResponse.
 */
using MediatR;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Localization;
using Prirovan.DigitalLabJournal.Application.Common.Extensions;
using Prirovan.DigitalLabJournal.Application.Common.Managers;
using Prirovan.DigitalLabJournal.Application.Common.Models;

namespace Prirovan.DigitalLabJournal.Application.Features.Identity.Roles.Queries.GetRoles;

public sealed class GetRolesQuery : FilterableQuery, IRequest<Result<GetRolesResponse>>
{
    public GetRolesQuery()
    {
    }

    public sealed class GetRolesQueryHandler : IRequestHandler<GetRolesQuery, Result<GetRolesResponse>>
    {
        private readonly ApplicationRoleManager _roleManager;
        private readonly IStringLocalizer<GetRolesQueryHandler> _localizer;

        public GetRolesQueryHandler(
            ApplicationRoleManager roleManager,
            IStringLocalizer<GetRolesQueryHandler> localizer)
        {
            _roleManager = roleManager;
            _localizer = localizer;
        }

        public async Task<Result<GetRolesResponse>> Handle(GetRolesQuery request, CancellationToken cancellationToken)
        {
            var query = _roleManager.Roles.AsQueryable();

            // Once a search text is given, roles with a blank name are excluded. Contains performs
            // a substring match on the name.
            if (!string.IsNullOrWhiteSpace(request.SearchText))
            {
                query = query
                    .Where(
                        r => !string.IsNullOrWhiteSpace(r.Name) &&
                        r.Name.Contains(request.SearchText));
            }

            // Without a sort key, roles come back ordered by name. Otherwise the SortBy extension
            // receives the key and the localizer.
            query = string.IsNullOrWhiteSpace(request.SortBy) ?
                query.OrderBy(r => r.Name) :
                query.SortBy(request.SortBy, _localizer);

            var result = await query
                .Select(q => RoleItem.MapFromEntity(q))
                .AsNoTracking()
                .ToPagedListAsync(request.PageNumber, request.RowsPerPage);

            GetRolesResponse response = new()
            {
                Roles = result,
            };

            return Result<GetRolesResponse>.Response.Ok(response);
        }
    }
}
