/*
 * File-storage settings read for editing: Id, ConcurrencyStamp and the storage type as an int.
 */
namespace Prirovan.DigitalLabJournal.Client.Features.AppSettings.Queries.GetSettings.GetFileStorageSettings;

public sealed class GetFileStorageSettingsForEditResponse
{
    public string Id { get; set; }
    public string ConcurrencyStamp { get; set; }
    public int StorageType { get; set; }
}
