/*
 * Updates an editable role and brings its permission claims in line with a new selection. Handle
 * checks in order that the id parses as a GUID, the role exists, it is not static, and the stamps
 * match; each failure returns a localized error before anything changes. It then maps the selected
 * ids to names, removes permission claims that are no longer selected, adds the missing ones, sets
 * the audit fields and saves through the role manager.
 */
using System.Net;
using MediatR;
using Microsoft.AspNetCore.Http;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Localization;
using Prirovan.DigitalLabJournal.Application.Common.Contracts.Infrastructure.DateAndTime;
using Prirovan.DigitalLabJournal.Application.Common.Contracts.Infrastructure.Persistence;
using Prirovan.DigitalLabJournal.Application.Common.Extensions;
using Prirovan.DigitalLabJournal.Application.Common.Managers;
using Prirovan.DigitalLabJournal.Application.Common.Models;
using Prirovan.DigitalLabJournal.Application.Entities.Identity;

namespace Prirovan.DigitalLabJournal.Application.Features.Identity.Roles.Commands.UpdateRole;

/// <summary>Renames the role, sets its default flag and replaces its permissions; refused when <see cref="ConcurrencyStamp"/> is not the role's current one.</summary>
public sealed record UpdateRoleCommand : IRequest<Result<string>>
{
    public string? Id { get; set; }
    public string? Name { get; set; }
    public bool IsDefault { get; set; }
    public IReadOnlyList<Guid> SelectedPermissionIds { get; set; } = [];
    public string? ConcurrencyStamp { get; set; }

    public sealed class UpdateRoleCommandHandler : IRequestHandler<UpdateRoleCommand, Result<string>>
    {
        private readonly ApplicationRoleManager _roleManager;
        private readonly IApplicationDbContext _dbContext;
        private readonly IDateTimeOffsetProvider _dateTimeOffsetProvider;
        private readonly IHttpContextAccessor _httpContextAccessor;
        private readonly IStringLocalizer<UpdateRoleCommandHandler> _localizer;

        public UpdateRoleCommandHandler(
            ApplicationRoleManager roleManager,
            IApplicationDbContext dbContext,
            IDateTimeOffsetProvider dateTimeOffsetProvider,
            IHttpContextAccessor httpContextAccessor,
            IStringLocalizer<UpdateRoleCommandHandler> localizer)
        {
            _roleManager = roleManager;
            _dbContext = dbContext;
            _dateTimeOffsetProvider = dateTimeOffsetProvider;
            _httpContextAccessor = httpContextAccessor;
            _localizer = localizer;
        }

        public async Task<Result<string>> Handle(UpdateRoleCommand request, CancellationToken cancellationToken)
        {
            // A missing or malformed id is answered with BadRequest before any database access.
            if (!Guid.TryParse(request.Id, out var roleId))
            {
                return Result<string>.Response.BadRequest(_localizer["Invalid role ID."], false);
            }

            // RoleClaims are loaded together with the role so that the claim diff below starts
            // from the stored claims.
            var role = await _dbContext.Roles
                .Include(r => r.RoleClaims)
                .FirstOrDefaultAsync(r => r.Id == roleId, cancellationToken);

            if (role is null)
            {
                return Result<string>.Response.NotFound(_localizer["Unable to load role."], false);
            }

            // Static roles are refused even when the stamp is current, because this check comes
            // first.
            if (role.IsStatic)
            {
                return Result<string>.Response.BadRequest(_localizer["Unable to update static role."]);
            }

            // A stamp that differs from the stored one, including a null stamp, means the caller
            // edited an older copy, so the request is refused.
            if (role.ConcurrencyStamp != request.ConcurrencyStamp)
            {
                return Result<string>.Response.BadRequest(_localizer["The role has been changed meanwhile. Please reload it."]);
            }

            var permissionNames = await _dbContext.ApplicationPermissions
                .Where(p => request.SelectedPermissionIds.Contains(p.Id))
                .Select(p => p.Name)
                .ToListAsync(cancellationToken);

            // Only claims of the permissions type whose value is no longer selected are removed;
            // claims of other types are kept. ToList copies the matches first so the loop does not
            // change the collection it enumerates. For example, with A and B stored and B and C
            // selected, A is removed.
            foreach (var claim in role.RoleClaims.Where(c => c.ClaimType == ApplicationUserManager.PermissionsClaimType && !permissionNames.Contains(c.ClaimValue!)).ToList())
            {
                role.RoleClaims.Remove(claim);
            }

            // Adds each selected name that is not already a claim value, so the example ends with
            // B and C; Except also drops repeated names. An empty selection leaves no permission
            // claims.
            foreach (var name in permissionNames.Except(role.RoleClaims.Select(c => c.ClaimValue!)))
            {
                role.RoleClaims.Add(new DrasalixRoleClaim { ClaimType = ApplicationUserManager.PermissionsClaimType, ClaimValue = name });
            }

            role.Name = request.Name;
            role.IsDefault = request.IsDefault;
            role.ModifiedOn = _dateTimeOffsetProvider.GetNow();
            role.ModifiedBy = _httpContextAccessor.GetUserId();

            // A failed save comes back as the role manager's errors with status 500.
            var result = await _roleManager.UpdateAsync(role);
            if (!result.Succeeded)
            {
                return Result<string>.Response.AddErrors(result.Errors.ToApplicationResult(), HttpStatusCode.InternalServerError);
            }

            return Result<string>.Response.Ok(_localizer["Role has been updated successfully."]);
        }
    }
}
