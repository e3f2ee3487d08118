/*
 * Reads and saves two groups of settings, token and file storage, through IApiService at URLs from
 * AppSettingsEndpoints. Each read is a GET that returns a ForEdit response, and each save sends
 * its command with PUT. The file-storage get response, update command and update response all
 * carry Id and ConcurrencyStamp. An edit can therefore put the stamp it read into the command and
 * keep the stamp returned for the next save.
 */
using Prirovan.DigitalLabJournal.Client.Contracts.Consumers;
using Prirovan.DigitalLabJournal.Client.Features.AppSettings.Commands.UpdateSettings.UpdateFileStorageSettings;
using Prirovan.DigitalLabJournal.Client.Features.AppSettings.Commands.UpdateSettings.UpdateTokenSettings;
using Prirovan.DigitalLabJournal.Client.Features.AppSettings.Queries.GetSettings.GetFileStorageSettings;
using Prirovan.DigitalLabJournal.Client.Features.AppSettings.Queries.GetSettings.GetTokenSettings;
using Prirovan.DigitalLabJournal.Client.Infrastructure.Abstractions.Api;
using Prirovan.DigitalLabJournal.CrossCutting;
using Prirovan.DigitalLabJournal.CrossCutting.Endpoints;

namespace Prirovan.DigitalLabJournal.Client.Consumers;

public sealed class AppSettingsClient : IAppSettingsClient
{
    private readonly IApiService _apiService;
    private readonly AppSettingsEndpoints _endpoints;

    public AppSettingsClient(IApiService apiService, AppSettingsEndpoints endpoints)
    {
        _apiService = apiService;
        _endpoints = endpoints;
    }

    public Task<ApiResponseWrapper<GetTokenSettingsForEditResponse>> GetTokenSettings() =>
        _apiService.Get<GetTokenSettingsForEditResponse>(_endpoints.GetTokenSettings());

    /// <summary>
    /// A PUT, unlike the account operations, which are all POSTs; the command is sent as the body.
    /// </summary>
    public Task<ApiResponseWrapper<UpdateTokenSettingsResponse>> UpdateTokenSettings(UpdateTokenSettingsCommand request) =>
        _apiService.Put<UpdateTokenSettingsCommand, UpdateTokenSettingsResponse>(_endpoints.UpdateTokenSettings(), request);

    public Task<ApiResponseWrapper<GetFileStorageSettingsForEditResponse>> GetFileStorageSettings() =>
        _apiService.Get<GetFileStorageSettingsForEditResponse>(_endpoints.GetFileStorageSettings());

    public Task<ApiResponseWrapper<UpdateFileStorageSettingsResponse>> UpdateFileStorageSettings(UpdateFileStorageSettingsCommand request) =>
        _apiService.Put<UpdateFileStorageSettingsCommand, UpdateFileStorageSettingsResponse>(_endpoints.UpdateFileStorageSettings(), request);
}
