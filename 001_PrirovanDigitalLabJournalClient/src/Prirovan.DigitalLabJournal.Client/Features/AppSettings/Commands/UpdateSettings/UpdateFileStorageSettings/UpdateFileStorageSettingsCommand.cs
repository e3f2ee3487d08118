/*
 * PUT body for file-storage settings, carrying Id, an int StorageType and the ConcurrencyStamp.
 */
namespace Prirovan.DigitalLabJournal.Client.Features.AppSettings.Commands.UpdateSettings.UpdateFileStorageSettings;

public sealed class UpdateFileStorageSettingsCommand
{
    public string Id { get; set; }
    public int StorageType { get; set; }
    public string ConcurrencyStamp { get; set; }
}
