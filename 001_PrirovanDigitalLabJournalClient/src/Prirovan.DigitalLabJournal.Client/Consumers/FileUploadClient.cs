/*
 * Sends a multipart form body through IApiService.PostFormData to the upload URL from
 * FileUploadEndpoints. It returns the FileMetaData the server replies with, wrapped together with
 * the response status.
 */
using Prirovan.DigitalLabJournal.Client.Contracts.Consumers;
using Prirovan.DigitalLabJournal.Client.Infrastructure.Abstractions.Api;
using Prirovan.DigitalLabJournal.Client.Models.Reporting;
using Prirovan.DigitalLabJournal.CrossCutting;
using Prirovan.DigitalLabJournal.CrossCutting.Endpoints;

namespace Prirovan.DigitalLabJournal.Client.Consumers;

public sealed class FileUploadClient : IFileUploadClient
{
    private readonly IApiService _apiService;
    private readonly FileUploadEndpoints _endpoints;

    public FileUploadClient(IApiService apiService, FileUploadEndpoints endpoints)
    {
        _apiService = apiService;
        _endpoints = endpoints;
    }

    /// <summary>
    /// The caller builds the content, including its parts and file names, and it is passed on
    /// unchanged.
    /// </summary>
    public Task<ApiResponseWrapper<FileMetaData>> UploadFile(MultipartFormDataContent content) =>
        _apiService.PostFormData<MultipartFormDataContent, FileMetaData>(_endpoints.UploadFile(), content);
}
