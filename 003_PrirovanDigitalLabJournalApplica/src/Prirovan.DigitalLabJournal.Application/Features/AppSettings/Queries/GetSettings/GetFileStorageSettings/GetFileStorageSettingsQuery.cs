/*
 * Loads the file-storage settings for editing. The handler reads the first row without change
 * tracking, since nothing is saved here, and always returns Ok. The response holds either the
 * mapped row or, when none exists yet, an empty form whose null stamp the update command accepts
 * for a first save.
 */
using MediatR;
using Microsoft.EntityFrameworkCore;
using Prirovan.DigitalLabJournal.Application.Common.Contracts.Infrastructure.Persistence;
using Prirovan.DigitalLabJournal.Application.Common.Models;

namespace Prirovan.DigitalLabJournal.Application.Features.AppSettings.Queries.GetSettings.GetFileStorageSettings;

public sealed class GetFileStorageSettingsQuery : IRequest<Result<GetFileStorageSettingsForEditResponse>>
{
    public sealed class GetFileStorageSettingsQueryHandler : IRequestHandler<GetFileStorageSettingsQuery, Result<GetFileStorageSettingsForEditResponse>>
    {
        private readonly IApplicationDbContext _dbContext;

        public GetFileStorageSettingsQueryHandler(IApplicationDbContext dbContext)
        {
            _dbContext = dbContext;
        }

        public async Task<Result<GetFileStorageSettingsForEditResponse>> Handle(GetFileStorageSettingsQuery request, CancellationToken cancellationToken)
        {
            var settings = await _dbContext.FileStorageSettings.AsNoTracking().FirstOrDefaultAsync(cancellationToken);

            return Result<GetFileStorageSettingsForEditResponse>.Response.Ok(GetFileStorageSettingsForEditResponse.MapFromEntity(settings));
        }
    }
}
