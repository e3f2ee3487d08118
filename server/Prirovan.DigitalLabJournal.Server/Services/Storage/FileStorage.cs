/*
 * Chooses and runs the file storage: StorageProvider reads the storage type from the stored
 * settings, StorageFactory builds the matching service, and FileStorageService holds what both
 * services share. The settings are read on every call to InvokeInstanceAsync, so a changed storage
 * type applies from the next call.
 */
using Microsoft.EntityFrameworkCore;
using Prirovan.DigitalLabJournal.Application.Common.Contracts.Infrastructure.Storage;
using Prirovan.DigitalLabJournal.Application.Common.Models;
using Prirovan.DigitalLabJournal.CrossCutting.Enums;
using Prirovan.DigitalLabJournal.Server.Persistence;

namespace Prirovan.DigitalLabJournal.Server.Services.Storage;

/// <summary>The file storage service of a storage type.</summary>
internal sealed class StorageFactory(IServiceProvider services) : IStorageFactory
{
    /// <summary>
    /// ActivatorUtilities fills the constructor from the provider, so the storage services need no
    /// registration of their own; any value other than Azure gives on-premises storage.
    /// </summary>
    public IFileStorageService CreateInstance(StorageTypes storageTypes) => storageTypes switch
    {
        StorageTypes.Azure => ActivatorUtilities.CreateInstance<AzureFileStorageService>(services),
        _ => ActivatorUtilities.CreateInstance<OnPremisesFileStorageService>(services)
    };
}

/// <summary>The file storage service of the stored <see cref="Application.Entities.Settings.FileStorageSettings"/>, on-premises when none is stored.</summary>
internal sealed class StorageProvider(ApplicationDbContext db, IStorageFactory storageFactory) : IStorageProvider
{
    /// <summary>
    /// Only the first settings row is read, without tracking, and with no row the storage is
    /// OnPremises.
    /// </summary>
    public async Task<IFileStorageService> InvokeInstanceAsync() =>
        storageFactory.CreateInstance((await db.FileStorageSettings.AsNoTracking().FirstOrDefaultAsync())?.StorageType ?? StorageTypes.OnPremises);
}

/// <summary>What both storages do alike: several files are uploaded one by one; a file's state is not reported.</summary>
internal abstract class FileStorageService : IFileStorageService
{
    public abstract Task<FileMetaData> UploadFile(IFormFile formFile, string relativePath, bool fileRenameAllowed = false, string baseUrl = null!,
        CancellationToken cancellationToken = default);

    public async Task<List<FileMetaData>> UploadMultipleFiles(IList<IFormFile> formFiles, string relativePath, bool fileRenameAllowed = false,
        int defaultFileIndex = 0, string baseUrl = null!, CancellationToken cancellationToken = default)
    {
        var uploaded = new List<FileMetaData>();
        // Files are uploaded one after another in list order, and the results keep that order; an
        // exception ends the loop and leaves files already stored in place.
        foreach (var formFile in formFiles)
        {
            uploaded.Add(await UploadFile(formFile, relativePath, fileRenameAllowed, baseUrl, cancellationToken));
        }

        return uploaded;
    }

    public abstract Task<FileMetaData> EditFile(IFormFile formFile, string relativePath, string oldFileUri, string rootFolderName = null!,
        CancellationToken cancellationToken = default);

    public abstract Task DeleteFileIfExists(string fileUri, string rootFolderName = null!);

    public FileStatus GetFileState(IFormFile formFile, string oldUrl) => throw new NotSupportedException("FileStatus has no states to report.");
}
