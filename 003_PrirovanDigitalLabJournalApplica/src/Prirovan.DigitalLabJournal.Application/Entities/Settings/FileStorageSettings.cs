/*
 * File storage settings: a Guid key, which storage type to use (a StorageTypes value) and an
 * optional concurrency stamp.
 */
using Prirovan.DigitalLabJournal.CrossCutting.Enums;

namespace Prirovan.DigitalLabJournal.Application.Entities.Settings;

public class FileStorageSettings
{
    public Guid Id { get; set; }
    public StorageTypes StorageType { get; set; }
    public string? ConcurrencyStamp { get; set; }
}
