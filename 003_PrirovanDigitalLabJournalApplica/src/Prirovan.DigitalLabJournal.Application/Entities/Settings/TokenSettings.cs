namespace Prirovan.DigitalLabJournal.Application.Entities.Settings;

/// <summary>Token lifetimes in minutes (null: the server's default) with the unit of time the settings page shows them in.</summary>
public class TokenSettings
{
    public Guid Id { get; set; }
    public double? AccessTokenTimeSpan { get; set; }
    public int AccessTokenUoT { get; set; }
    public double? RefreshTokenTimeSpan { get; set; }
    public int RefreshTokenUoT { get; set; }
    public string? ConcurrencyStamp { get; set; }
}
