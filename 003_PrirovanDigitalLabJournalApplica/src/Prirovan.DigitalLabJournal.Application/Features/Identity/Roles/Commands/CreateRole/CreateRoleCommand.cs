/*
 * Creates a role whose permissions are stored as role claims. The handler first turns the selected
 * permission ids into permission names from the database. It then builds the role with one claim
 * per name, its default flag and the creation audit values, and saves it through the role manager.
 * A failed save returns the role manager's errors with status 500; success returns a localized
 * message.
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

namespace Prirovan.DigitalLabJournal.Application.Features.Identity.Roles.Commands.CreateRole;

public sealed record CreateRoleCommand : IRequest<Result<CreateRoleResponse>>
{
    public string? Name { get; set; }
    public bool IsDefault { get; set; }
    public IReadOnlyList<Guid> SelectedPermissionIds { get; set; } = [];

    public sealed class CreateRoleCommandHandler : IRequestHandler<CreateRoleCommand, Result<CreateRoleResponse>>
    {
        private readonly ApplicationRoleManager _roleManager;
        private readonly IApplicationDbContext _dbContext;
        private readonly IDateTimeOffsetProvider _dateTimeOffsetProvider;
        private readonly IHttpContextAccessor _httpContextAccessor;
        private readonly IStringLocalizer<CreateRoleCommandHandler> _localizer;

        public CreateRoleCommandHandler(
            ApplicationRoleManager roleManager,
            IApplicationDbContext dbContext,
            IDateTimeOffsetProvider dateTimeOffsetProvider,
            IHttpContextAccessor httpContextAccessor,
            IStringLocalizer<CreateRoleCommandHandler> localizer)
        {
            _roleManager = roleManager;
            _dbContext = dbContext;
            _dateTimeOffsetProvider = dateTimeOffsetProvider;
            _httpContextAccessor = httpContextAccessor;
            _localizer = localizer;
        }

        public async Task<Result<CreateRoleResponse>> Handle(CreateRoleCommand request, CancellationToken cancellationToken)
        {
            // Ids with no matching permission are dropped without error, and a repeated id still
            // yields one name because the query returns each matching row once. An empty selection
            // gives a role with no permission claims.
            var permissionNames = await _dbContext.ApplicationPermissions
                .Where(p => request.SelectedPermissionIds.Contains(p.Id))
                .Select(p => p.Name)
                .ToListAsync(cancellationToken);

            // CreatedOn comes from the injected time provider and CreatedBy from the id GetUserId
            // reads from the current request. Each claim uses
            // ApplicationUserManager.PermissionsClaimType as its type and the permission name as
            // its value, the same type UpdateRoleCommand matches on.
            var role = new DrasalixRole
            {
                Name = request.Name,
                IsDefault = request.IsDefault,
                CreatedOn = _dateTimeOffsetProvider.GetNow(),
                CreatedBy = _httpContextAccessor.GetUserId(),
                RoleClaims = permissionNames
                    .Select(name => new DrasalixRoleClaim { ClaimType = ApplicationUserManager.PermissionsClaimType, ClaimValue = name })
                    .ToList()
            };

            // On failure, result.Errors are converted through ToApplicationResult and reported as
            // InternalServerError.
            var result = await _roleManager.CreateAsync(role);
            if (!result.Succeeded)
            {
                return Result<CreateRoleResponse>.Response.AddErrors(result.Errors.ToApplicationResult(), HttpStatusCode.InternalServerError);
            }

            return Result<CreateRoleResponse>.Response.Ok(new CreateRoleResponse { SuccessMessage = _localizer["Role has been created successfully."] });
        }
    }
}
