/*
 * Shapes the stored file-storage settings for an edit form. When no row exists, MapFromEntity
 * returns an empty response: Id and ConcurrencyStamp stay null and StorageType keeps the default
 * zero value of StorageTypes.
 */
using Prirovan.DigitalLabJournal.Application.Entities.Settings;
using Prirovan.DigitalLabJournal.CrossCutting.Enums;

namespace Prirovan.DigitalLabJournal.Application.Features.AppSettings.Queries.GetSettings.GetFileStorageSettings;

public sealed class GetFileStorageSettingsForEditResponse
{
    public string? Id { get; set; }
    public string? ConcurrencyStamp { get; set; }
    public StorageTypes StorageType { get; set; }

    public static GetFileStorageSettingsForEditResponse MapFromEntity(FileStorageSettings? settings) => settings is null ? new() : new()
    {
        Id = settings.Id.ToString(),
        ConcurrencyStamp = settings.ConcurrencyStamp,
        StorageType = settings.StorageType
    };
}
