/*
 * Returned after saving: the row id, the new stamp for the next update, and a message.
 */
namespace Prirovan.DigitalLabJournal.Application.Features.AppSettings.Commands.UpdateSettings.UpdateFileStorageSettings;

public sealed class UpdateFileStorageSettingsResponse
{
    public string Id { get; set; } = string.Empty;
    public string ConcurrencyStamp { get; set; } = string.Empty;
    public string SuccessMessage { get; set; } = string.Empty;
}
