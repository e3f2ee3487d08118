/*
 * Lists every user as a UserItem through a MediatR query handler that takes no parameters. Users
 * are read without change tracking and ordered by email in the database, then mapped in memory.
 */
using MediatR;
using Microsoft.EntityFrameworkCore;
using Prirovan.DigitalLabJournal.Application.Common.Contracts.Infrastructure.Persistence;
using Prirovan.DigitalLabJournal.Application.Common.Models;

namespace Prirovan.DigitalLabJournal.Application.Features.Identity.Users.Queries.GetUsers;

public sealed class GetUsersQuery : IRequest<Result<List<UserItem>>>
{
    public sealed class GetUsersQueryHandler : IRequestHandler<GetUsersQuery, Result<List<UserItem>>>
    {
        private readonly IApplicationDbContext _dbContext;

        public GetUsersQueryHandler(IApplicationDbContext dbContext)
        {
            _dbContext = dbContext;
        }

        public async Task<Result<List<UserItem>>> Handle(GetUsersQuery request, CancellationToken cancellationToken)
        {
            // The ordering runs in SQL before ToListAsync, so the mapped list keeps the email
            // order.
            var users = await _dbContext.Users.AsNoTracking().OrderBy(u => u.Email).ToListAsync(cancellationToken);

            return Result<List<UserItem>>.Response.Ok(users.Select(UserItem.MapFromEntity).ToList());
        }
    }
}
