/*
 * Returned after saving the token settings: the row id, the new stamp to send next time, and a
 * message.
 */
namespace Prirovan.DigitalLabJournal.Application.Features.AppSettings.Commands.UpdateSettings.UpdateTokenSettings;

public sealed class UpdateTokenSettingsResponse
{
    public string Id { get; set; } = string.Empty;
    public string ConcurrencyStamp { get; set; } = string.Empty;
    public string SuccessMessage { get; set; } = string.Empty;
}
