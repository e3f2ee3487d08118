/*
 * Contract for reading and saving the token and file-storage settings. AppSettingsClient
 * implements it with a GET for each read and a PUT for each update. Every call returns an
 * ApiResponseWrapper, so callers inspect the status themselves.
 */
using Prirovan.DigitalLabJournal.Client.Features.AppSettings.Commands.UpdateSettings.UpdateFileStorageSettings;
using Prirovan.DigitalLabJournal.Client.Features.AppSettings.Commands.UpdateSettings.UpdateTokenSettings;
using Prirovan.DigitalLabJournal.Client.Features.AppSettings.Queries.GetSettings.GetFileStorageSettings;
using Prirovan.DigitalLabJournal.Client.Features.AppSettings.Queries.GetSettings.GetTokenSettings;
using Prirovan.DigitalLabJournal.CrossCutting;

namespace Prirovan.DigitalLabJournal.Client.Contracts.Consumers;

public interface IAppSettingsClient
{
    Task<ApiResponseWrapper<GetTokenSettingsForEditResponse>> GetTokenSettings();
    Task<ApiResponseWrapper<UpdateTokenSettingsResponse>> UpdateTokenSettings(UpdateTokenSettingsCommand request);
    Task<ApiResponseWrapper<GetFileStorageSettingsForEditResponse>> GetFileStorageSettings();
    Task<ApiResponseWrapper<UpdateFileStorageSettingsResponse>> UpdateFileStorageSettings(UpdateFileStorageSettingsCommand request);
}
