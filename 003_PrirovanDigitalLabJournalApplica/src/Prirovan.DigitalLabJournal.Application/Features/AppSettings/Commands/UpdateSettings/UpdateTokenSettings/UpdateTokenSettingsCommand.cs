/*
 * Saves the single token-settings row with the same stamp check as the file-storage settings. It
 * reads the first row, creates it when missing, and otherwise refuses a request whose
 * ConcurrencyStamp differs from the stored one. On success the four request values are copied
 * over, a new GUID stamp is set and saved, and the id and new stamp are returned for the caller's
 * next change.
 */
using MediatR;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Localization;
using Prirovan.DigitalLabJournal.Application.Common.Contracts.Infrastructure.Persistence;
using Prirovan.DigitalLabJournal.Application.Common.Models;
using Prirovan.DigitalLabJournal.Application.Entities.Settings;

namespace Prirovan.DigitalLabJournal.Application.Features.AppSettings.Commands.UpdateSettings.UpdateTokenSettings;

/// <summary>Token lifetimes in minutes; the first change creates the settings.</summary>
public sealed record UpdateTokenSettingsCommand : IRequest<Result<UpdateTokenSettingsResponse>>
{
    public string? Id { get; set; }
    public string? ConcurrencyStamp { get; set; }
    public double? AccessTokenTimeSpan { get; set; }
    public int AccessTokenUoT { get; set; }
    public double? RefreshTokenTimeSpan { get; set; }
    public int RefreshTokenUoT { get; set; }

    public sealed class UpdateTokenSettingsCommandHandler : IRequestHandler<UpdateTokenSettingsCommand, Result<UpdateTokenSettingsResponse>>
    {
        private readonly IApplicationDbContext _dbContext;
        private readonly IStringLocalizer<UpdateTokenSettingsCommandHandler> _localizer;

        public UpdateTokenSettingsCommandHandler(IApplicationDbContext dbContext, IStringLocalizer<UpdateTokenSettingsCommandHandler> localizer)
        {
            _dbContext = dbContext;
            _localizer = localizer;
        }

        public async Task<Result<UpdateTokenSettingsResponse>> Handle(UpdateTokenSettingsCommand request, CancellationToken cancellationToken)
        {
            var settings = await _dbContext.TokenSettings.FirstOrDefaultAsync(cancellationToken);

            if (settings is null)
            {
                settings = new TokenSettings { Id = Guid.NewGuid() };
                _dbContext.TokenSettings.Add(settings);
            }
            else if (settings.ConcurrencyStamp != request.ConcurrencyStamp)
            {
                // A mismatch returns BadRequest without saving anything; a newly created row skips
                // this comparison.
                return Result<UpdateTokenSettingsResponse>.Response.BadRequest(_localizer["The settings have been changed meanwhile. Please reload them."]);
            }

            // Values are copied exactly as given. A null lifetime replaces a stored one with null,
            // because the validator's greater-than rules do not fail on null, and the UoT integers
            // are stored as sent.
            settings.AccessTokenTimeSpan = request.AccessTokenTimeSpan;
            settings.AccessTokenUoT = request.AccessTokenUoT;
            settings.RefreshTokenTimeSpan = request.RefreshTokenTimeSpan;
            settings.RefreshTokenUoT = request.RefreshTokenUoT;
            // Replacing the stamp makes every copy loaded before this save stale.
            settings.ConcurrencyStamp = Guid.NewGuid().ToString();
            await _dbContext.SaveChangesAsync(cancellationToken);

            return Result<UpdateTokenSettingsResponse>.Response.Ok(new UpdateTokenSettingsResponse
            {
                Id = settings.Id.ToString(),
                ConcurrencyStamp = settings.ConcurrencyStamp,
                SuccessMessage = _localizer["Token settings have been updated successfully."]
            });
        }
    }
}
