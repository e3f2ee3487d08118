/*
 * Handles a MediatR query that loads one role by its string ID for an edit form. Handle rejects a
 * blank ID with a localized bad request. It then queries the roles set with their role claims
 * included. If no role's ID, turned into a string, equals the request value, it returns a
 * localized not found. Otherwise it maps the role through GetRoleForEditResponse.MapFromEntity
 * into an Ok result.
 */
using MediatR;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Localization;
using Prirovan.DigitalLabJournal.Application.Common.Contracts.Infrastructure.Persistence;
using Prirovan.DigitalLabJournal.Application.Common.Models;
using Prirovan.DigitalLabJournal.Application.Entities.Identity;

namespace Prirovan.DigitalLabJournal.Application.Features.Identity.Roles.Queries.GetRoleForEdit;

public sealed class GetRoleForEditQuery : IRequest<Result<GetRoleForEditResponse>>
{
    public string Id { get; set; }

    public sealed class GetRoleForEditQueryHandler : IRequestHandler<GetRoleForEditQuery, Result<GetRoleForEditResponse>>
    {
        private readonly IApplicationDbContext _dbContext;
        private readonly IStringLocalizer<GetRoleForEditQueryHandler> _localizer;

        public GetRoleForEditQueryHandler(IApplicationDbContext dbContext, IStringLocalizer<GetRoleForEditQueryHandler> localizer)
        {
            _dbContext = dbContext;
            _localizer = localizer;
        }

        public async Task<Result<GetRoleForEditResponse>> Handle(GetRoleForEditQuery request, CancellationToken cancellationToken)
        {
            // Whitespace-only IDs are rejected here, before any database query runs.
            if(String.IsNullOrWhiteSpace(request.Id))
            {
                return Result<GetRoleForEditResponse>.Response.BadRequest(_localizer["Invalid role ID."], false);
            }

            // Matching compares the string form of each role's ID with the request text, so the
            // request value must equal that string form exactly.
            DrasalixRole? role = await _dbContext.Roles
                    .Include(r => r.RoleClaims)
                    .Where(r => r.Id.ToString() == request.Id)
                    .FirstOrDefaultAsync(cancellationToken);

            if(role is null)
            {
                return Result<GetRoleForEditResponse>.Response.NotFound(_localizer["Unable to load role."], false);
            }

            GetRoleForEditResponse response = GetRoleForEditResponse.MapFromEntity(role);

            return Result<GetRoleForEditResponse>.Response.Ok(response);
        }
    }
}
