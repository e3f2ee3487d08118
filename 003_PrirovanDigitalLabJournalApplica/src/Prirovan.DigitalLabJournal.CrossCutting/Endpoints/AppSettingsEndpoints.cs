/*
 * Supplies the relative settings routes; each get and update pair shares one path.
 */
namespace Prirovan.DigitalLabJournal.CrossCutting.Endpoints;

public sealed class AppSettingsEndpoints
{
    public string GetTokenSettings() => "appsettings/token";
    public string UpdateTokenSettings() => "appsettings/token";
    public string GetFileStorageSettings() => "appsettings/filestorage";
    public string UpdateFileStorageSettings() => "appsettings/filestorage";
}
