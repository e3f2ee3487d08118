/*
 * Token settings read for editing. Access and refresh lifetimes are each a nullable double amount
 * paired with an int unit, alongside Id and ConcurrencyStamp.
 */
namespace Prirovan.DigitalLabJournal.Client.Features.AppSettings.Queries.GetSettings.GetTokenSettings;

public sealed class GetTokenSettingsForEditResponse
{
    public string Id { get; set; }
    public string ConcurrencyStamp { get; set; }
    public double? AccessTokenTimeSpan { get; set; }
    public int AccessTokenUoT { get; set; }
    public double? RefreshTokenTimeSpan { get; set; }
    public int RefreshTokenUoT { get; set; }
}
