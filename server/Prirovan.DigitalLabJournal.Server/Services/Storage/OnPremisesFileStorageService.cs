using Prirovan.DigitalLabJournal.Application.Common.Contracts.Infrastructure.Storage;
using Prirovan.DigitalLabJournal.Application.Common.Models;
using Prirovan.DigitalLabJournal.CrossCutting.Enums;

namespace Prirovan.DigitalLabJournal.Server.Services.Storage;

/// <summary>Stores files under a new name in the upload folder ("Files:UploadPath"), served under "/uploads".</summary>
internal sealed class OnPremisesFileStorageService(IWebHostEnvironment environment, IConfiguration configuration) : IFileStorageService
{
    public const string RequestPath = "/uploads";

    public async Task<FileMetaData> UploadFile(IFormFile formFile, string relativePath, bool fileRenameAllowed = false, string baseUrl = null!,
        CancellationToken cancellationToken = default)
    {
        var storedName = Path.Combine(relativePath, $"{Guid.NewGuid():N}{Path.GetExtension(formFile.FileName)}").Replace('\\', '/');
        var path = Path.Combine(GetUploadFolder(environment, configuration), storedName);
        Directory.CreateDirectory(Path.GetDirectoryName(path)!);
        await using (var stream = File.Create(path))
        {
            await formFile.CopyToAsync(stream, cancellationToken);
        }

        return new FileMetaData { ContentType = formFile.ContentType, FileName = formFile.FileName, FileUri = $"{baseUrl}{RequestPath}/{storedName}" };
    }

    public async Task<List<FileMetaData>> UploadMultipleFiles(IList<IFormFile> formFiles, string relativePath, bool fileRenameAllowed = false,
        int defaultFileIndex = 0, string baseUrl = null!, CancellationToken cancellationToken = default)
    {
        var uploaded = new List<FileMetaData>();
        foreach (var formFile in formFiles)
        {
            uploaded.Add(await UploadFile(formFile, relativePath, fileRenameAllowed, baseUrl, cancellationToken));
        }

        return uploaded;
    }

    public async Task<FileMetaData> EditFile(IFormFile formFile, string relativePath, string oldFileUri, string rootFolderName = null!,
        CancellationToken cancellationToken = default)
    {
        await DeleteFileIfExists(oldFileUri, rootFolderName);
        return await UploadFile(formFile, relativePath, baseUrl: oldFileUri.Split($"{RequestPath}/", 2)[0], cancellationToken: cancellationToken);
    }

    public Task DeleteFileIfExists(string fileUri, string rootFolderName = null!)
    {
        File.Delete(Path.Combine(GetUploadFolder(environment, configuration), fileUri.Split($"{RequestPath}/", 2)[^1]));
        return Task.CompletedTask;
    }

    public FileStatus GetFileState(IFormFile formFile, string oldUrl) => throw new NotSupportedException("FileStatus has no states to report.");

    public static string GetUploadFolder(IWebHostEnvironment environment, IConfiguration configuration) =>
        Directory.CreateDirectory(Path.Combine(environment.ContentRootPath, configuration["Files:UploadPath"] ?? "uploads")).FullName;
}
