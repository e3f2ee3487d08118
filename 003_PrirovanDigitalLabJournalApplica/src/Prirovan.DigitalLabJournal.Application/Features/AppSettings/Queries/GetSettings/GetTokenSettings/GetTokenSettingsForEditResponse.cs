/*
 * Shapes the stored token settings for an edit form. MapFromEntity copies the id, the stamp, both
 * lifetimes and both UoT values one to one. When there is no row it returns an empty response with
 * a null id, stamp and lifetimes and both UoT values at zero.
 */
using Prirovan.DigitalLabJournal.Application.Entities.Settings;

namespace Prirovan.DigitalLabJournal.Application.Features.AppSettings.Queries.GetSettings.GetTokenSettings;

public sealed class GetTokenSettingsForEditResponse
{
    public string? Id { get; set; }
    public string? ConcurrencyStamp { get; set; }
    public double? AccessTokenTimeSpan { get; set; }
    public int AccessTokenUoT { get; set; }
    public double? RefreshTokenTimeSpan { get; set; }
    public int RefreshTokenUoT { get; set; }

    public static GetTokenSettingsForEditResponse MapFromEntity(TokenSettings? settings) => settings is null ? new() : new()
    {
        Id = settings.Id.ToString(),
        ConcurrencyStamp = settings.ConcurrencyStamp,
        AccessTokenTimeSpan = settings.AccessTokenTimeSpan,
        AccessTokenUoT = settings.AccessTokenUoT,
        RefreshTokenTimeSpan = settings.RefreshTokenTimeSpan,
        RefreshTokenUoT = settings.RefreshTokenUoT
    };
}
