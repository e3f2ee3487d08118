/*
 * Loads one user for an edit form through a MediatR query handler. The handler parses the string
 * ID, reads the user with its role links and attachments without change tracking, then fetches the
 * linked roles in a second query sorted by name. It flattens both into GetUserForEditResponse
 * wrapped in a Result. An unparsable ID gives a bad-request result and an unknown ID gives a
 * not-found result, each with a localized message.
 */
using MediatR;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Localization;
using Prirovan.DigitalLabJournal.Application.Common.Contracts.Infrastructure.Persistence;
using Prirovan.DigitalLabJournal.Application.Common.Models;
using Prirovan.DigitalLabJournal.Application.Features.Identity.Roles.Queries.GetRoles;

namespace Prirovan.DigitalLabJournal.Application.Features.Identity.Users.Queries.GetUserForEdit;

public sealed class GetUserForEditQuery : IRequest<Result<GetUserForEditResponse>>
{
    public string? Id { get; set; }

    public sealed class GetUserForEditQueryHandler : IRequestHandler<GetUserForEditQuery, Result<GetUserForEditResponse>>
    {
        private readonly IApplicationDbContext _dbContext;
        private readonly IStringLocalizer<GetUserForEditQueryHandler> _localizer;

        public GetUserForEditQueryHandler(IApplicationDbContext dbContext, IStringLocalizer<GetUserForEditQueryHandler> localizer)
        {
            _dbContext = dbContext;
            _localizer = localizer;
        }

        public async Task<Result<GetUserForEditResponse>> Handle(GetUserForEditQuery request, CancellationToken cancellationToken)
        {
            // TryParse fails on null, empty or malformed text, so a missing ID is answered before
            // any database call.
            if (!Guid.TryParse(request.Id, out var userId))
            {
                return Result<GetUserForEditResponse>.Response.BadRequest(_localizer["Invalid user ID."], false);
            }

            // UserRoles supplies the role IDs used below, and UserAttachments supplies both the
            // attachment count and the list. AsNoTracking keeps these entities out of the change
            // tracker, since nothing here is saved.
            var user = await _dbContext.Users
                .Include(u => u.UserRoles)
                .Include(u => u.UserAttachments)
                .AsNoTracking()
                .FirstOrDefaultAsync(u => u.Id == userId, cancellationToken);

            if (user is null)
            {
                return Result<GetUserForEditResponse>.Response.NotFound(_localizer["Unable to load user."], false);
            }

            var roleIds = user.UserRoles.Select(r => r.RoleId).ToList();
            // The in-memory roleIds list is translated into a database-side membership filter. A
            // user with no role links gets an empty AssignedRoles list.
            var roles = await _dbContext.Roles.Where(r => roleIds.Contains(r.Id)).OrderBy(r => r.Name).AsNoTracking().ToListAsync(cancellationToken);

            // IsAvatarAdded is derived: it is true only when AvatarUri holds non-blank text.
            // MustSendActivationEmail is not set and stays false.
            return Result<GetUserForEditResponse>.Response.Ok(new GetUserForEditResponse
            {
                Id = user.Id.ToString(),
                Email = user.Email,
                Name = user.Name,
                Surname = user.Surname,
                PhoneNumber = user.PhoneNumber,
                AvatarUri = user.AvatarUri,
                IsAvatarAdded = !string.IsNullOrWhiteSpace(user.AvatarUri),
                IsSuperAdmin = user.IsSuperAdmin,
                IsSuspended = user.IsSuspended,
                NumberOfAttachments = user.UserAttachments.Count,
                ConcurrencyStamp = user.ConcurrencyStamp,
                DepartmentId = user.DepartmentId,
                AssignedRoles = roles.Select(RoleItem.MapFromEntity).ToList(),
                AssignedAttachments = user.UserAttachments
            });
        }
    }
}
