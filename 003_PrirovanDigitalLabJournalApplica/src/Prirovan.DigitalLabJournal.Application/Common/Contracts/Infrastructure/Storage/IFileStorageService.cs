using Microsoft.AspNetCore.Http;
using Prirovan.DigitalLabJournal.Application.Common.Models;
using Prirovan.DigitalLabJournal.CrossCutting.Enums;

namespace Prirovan.DigitalLabJournal.Application.Common.Contracts.Infrastructure.Storage
{
    /// <summary>
    /// This provides the file storage services by getting the proper injection like the local storage or azure storage depending on the
    /// database configuration.
    /// </summary>
    public interface IFileStorageService
    {
        /// <summary>
        /// Uploads the file to configured place with the given extension.
        /// </summary>
        /// <param name="formFile"></param>
        /// <param name="relativePath"></param>
        /// <param name="fileRenameAllowed"></param>
        /// <param name="baseUrl"></param>
        /// <returns></returns>
        Task<FileMetaData> UploadFile(IFormFile formFile
            , string relativePath
            , bool fileRenameAllowed = false
            , string baseUrl = null
            , CancellationToken cancellationToken = default(CancellationToken));

        /// <summary>
        /// Uploads multiple files.
        /// </summary>
        /// <param name="formFiles"></param>
        /// <param name="relativePath"></param>
        /// <param name="fileRenameAllowed"></param>
        /// <param name="defaultFileIndex"></param>
        /// <param name="baseUrl"></param>
        /// <returns></returns>
        Task<List<FileMetaData>> UploadMultipleFiles(IList<IFormFile> formFiles
            , string relativePath
            , bool fileRenameAllowed = false
            , int defaultFileIndex = 0
            , string baseUrl = null
            , CancellationToken cancellationToken = default(CancellationToken));

        /// <summary>
        /// Just edits the stored file with the updated one.
        /// </summary>
        /// <param name="formFile"></param>
        /// <param name="relativePath"></param>
        /// <param name="oldFileUri"></param>
        /// <param name="rootFolderName"></param>
        /// <returns></returns>
        Task<FileMetaData> EditFile(IFormFile formFile
            , string relativePath
            , string oldFileUri
            , string rootFolderName = null
            , CancellationToken cancellationToken = default(CancellationToken));

        /// <summary>
        /// Deletes the provided file if it exists.
        /// </summary>
        /// <param name="fileUri"></param>
        /// <param name="rootFolderName"></param>
        /// <returns></returns>
        Task DeleteFileIfExists(string fileUri, string rootFolderName = null);

        /// <summary>
        /// Whether the provided file is edited or not.
        /// </summary>
        /// <param name="formFile"></param>
        /// <param name="oldUrl"></param>
        /// <returns></returns>
        FileStatus GetFileState(IFormFile formFile, string oldUrl);
    }
}
