/*
 * Saves the single file-storage settings row under optimistic concurrency. The handler reads the
 * first row and creates it when there is none; otherwise it requires the caller's ConcurrencyStamp
 * to equal the stored one. After setting StorageType it stamps a new GUID, saves, and returns the
 * id and the new stamp, which the caller must send with its next change.
 */
using MediatR;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Localization;
using Prirovan.DigitalLabJournal.Application.Common.Contracts.Infrastructure.Persistence;
using Prirovan.DigitalLabJournal.Application.Common.Models;
using Prirovan.DigitalLabJournal.Application.Entities.Settings;
using Prirovan.DigitalLabJournal.CrossCutting.Enums;

namespace Prirovan.DigitalLabJournal.Application.Features.AppSettings.Commands.UpdateSettings.UpdateFileStorageSettings;

/// <summary>The storage type for uploaded files; the first change creates the settings.</summary>
public sealed record UpdateFileStorageSettingsCommand : IRequest<Result<UpdateFileStorageSettingsResponse>>
{
    public string? Id { get; set; }
    public StorageTypes StorageType { get; set; }
    public string? ConcurrencyStamp { get; set; }

    public sealed class UpdateFileStorageSettingsCommandHandler : IRequestHandler<UpdateFileStorageSettingsCommand, Result<UpdateFileStorageSettingsResponse>>
    {
        private readonly IApplicationDbContext _dbContext;
        private readonly IStringLocalizer<UpdateFileStorageSettingsCommandHandler> _localizer;

        public UpdateFileStorageSettingsCommandHandler(IApplicationDbContext dbContext, IStringLocalizer<UpdateFileStorageSettingsCommandHandler> localizer)
        {
            _dbContext = dbContext;
            _localizer = localizer;
        }

        public async Task<Result<UpdateFileStorageSettingsResponse>> Handle(UpdateFileStorageSettingsCommand request, CancellationToken cancellationToken)
        {
            var settings = await _dbContext.FileStorageSettings.FirstOrDefaultAsync(cancellationToken);

            // With no stored row there is no stamp to compare, so a form filled from the empty
            // read response, whose stamp is null, can still save.
            if (settings is null)
            {
                settings = new FileStorageSettings { Id = Guid.NewGuid() };
                _dbContext.FileStorageSettings.Add(settings);
            }
            else if (settings.ConcurrencyStamp != request.ConcurrencyStamp)
            {
                // For example, two admins load stamp S. The first save replaces S with a new GUID,
                // so the second request, still carrying S, is refused here and nothing is written.
                return Result<UpdateFileStorageSettingsResponse>.Response.BadRequest(_localizer["The settings have been changed meanwhile. Please reload them."]);
            }

            settings.StorageType = request.StorageType;
            // Setting a new stamp on every save is what makes any earlier copy of the settings
            // stale.
            settings.ConcurrencyStamp = Guid.NewGuid().ToString();
            await _dbContext.SaveChangesAsync(cancellationToken);

            return Result<UpdateFileStorageSettingsResponse>.Response.Ok(new UpdateFileStorageSettingsResponse
            {
                Id = settings.Id.ToString(),
                ConcurrencyStamp = settings.ConcurrencyStamp,
                SuccessMessage = _localizer["File storage settings have been updated successfully."]
            });
        }
    }
}
