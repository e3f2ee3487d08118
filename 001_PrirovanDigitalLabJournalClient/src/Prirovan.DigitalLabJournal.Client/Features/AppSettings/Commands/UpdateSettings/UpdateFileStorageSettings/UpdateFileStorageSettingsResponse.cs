/*
 * Result of a file-storage update: the settings Id, a new ConcurrencyStamp and a success message.
 */
namespace Prirovan.DigitalLabJournal.Client.Features.AppSettings.Commands.UpdateSettings.UpdateFileStorageSettings;

public sealed class UpdateFileStorageSettingsResponse
{
    public string Id { get; set; }
    public string ConcurrencyStamp { get; set; }
    public string SuccessMessage { get; set; }
}
