/*
 * Result of a token-settings update, with Id, ConcurrencyStamp and a success message.
 */
namespace Prirovan.DigitalLabJournal.Client.Features.AppSettings.Commands.UpdateSettings.UpdateTokenSettings;

public sealed class UpdateTokenSettingsResponse
{
    public string Id { get; set; }
    public string ConcurrencyStamp { get; set; }
    public string SuccessMessage { get; set; }
}
