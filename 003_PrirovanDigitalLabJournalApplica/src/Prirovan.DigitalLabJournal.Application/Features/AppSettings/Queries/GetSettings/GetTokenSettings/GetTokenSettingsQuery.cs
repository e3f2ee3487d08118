/*
 * Reads the first token-settings row untracked, since it is only displayed, and passes it (or
 * null) to GetTokenSettingsForEditResponse.MapFromEntity. The result is Ok in both cases. The
 * stamp it carries is what UpdateTokenSettingsCommand compares against, and that command accepts a
 * null stamp only while no row exists.
 */
using MediatR;
using Microsoft.EntityFrameworkCore;
using Prirovan.DigitalLabJournal.Application.Common.Contracts.Infrastructure.Persistence;
using Prirovan.DigitalLabJournal.Application.Common.Models;

namespace Prirovan.DigitalLabJournal.Application.Features.AppSettings.Queries.GetSettings.GetTokenSettings;

/// <summary>The stored token settings; before the first change an empty form (the server's default lifetimes apply).</summary>
public sealed class GetTokenSettingsQuery : IRequest<Result<GetTokenSettingsForEditResponse>>
{
    public sealed class GetTokenSettingsQueryHandler : IRequestHandler<GetTokenSettingsQuery, Result<GetTokenSettingsForEditResponse>>
    {
        private readonly IApplicationDbContext _dbContext;

        public GetTokenSettingsQueryHandler(IApplicationDbContext dbContext)
        {
            _dbContext = dbContext;
        }

        public async Task<Result<GetTokenSettingsForEditResponse>> Handle(GetTokenSettingsQuery request, CancellationToken cancellationToken)
        {
            var settings = await _dbContext.TokenSettings.AsNoTracking().FirstOrDefaultAsync(cancellationToken);

            return Result<GetTokenSettingsForEditResponse>.Response.Ok(GetTokenSettingsForEditResponse.MapFromEntity(settings));
        }
    }
}
