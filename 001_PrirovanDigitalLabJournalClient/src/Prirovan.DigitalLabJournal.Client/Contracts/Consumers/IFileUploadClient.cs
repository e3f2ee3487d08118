/*
 * Contract for sending a multipart upload and getting back the stored file's FileMetaData.
 */
using Prirovan.DigitalLabJournal.Client.Models.Reporting;
using Prirovan.DigitalLabJournal.CrossCutting;

namespace Prirovan.DigitalLabJournal.Client.Contracts.Consumers;

public interface IFileUploadClient
{
    Task<ApiResponseWrapper<FileMetaData>> UploadFile(MultipartFormDataContent content);
}
