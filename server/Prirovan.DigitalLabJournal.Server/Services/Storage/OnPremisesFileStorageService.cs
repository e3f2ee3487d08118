/*
 * Writes uploads into a folder under the content root and builds their URIs from RequestPath; edit
 * and delete turn a URI back into a file path by splitting it at RequestPath.
 */
using Prirovan.DigitalLabJournal.Application.Common.Models;

namespace Prirovan.DigitalLabJournal.Server.Services.Storage;

/// <summary>Stores files under a new name in the upload folder ("Files:UploadPath"), served under "/uploads".</summary>
internal sealed class OnPremisesFileStorageService(IWebHostEnvironment environment, IConfiguration configuration) : FileStorageService
{
    /// <summary>
    /// Used both to build each FileUri and to split it back into a path, so both sides depend on
    /// this one value.
    /// </summary>
    public const string RequestPath = "/uploads";

    public override async Task<FileMetaData> UploadFile(IFormFile formFile, string relativePath, bool fileRenameAllowed = false, string baseUrl = null!,
        CancellationToken cancellationToken = default)
    {
        // Stored under relativePath with a new Guid and the original extension, using forward
        // slashes, so the name can go straight into the URI.
        var storedName = Path.Combine(relativePath, $"{Guid.NewGuid():N}{Path.GetExtension(formFile.FileName)}").Replace('\\', '/');
        var path = Path.Combine(GetUploadFolder(environment, configuration), storedName);
        Directory.CreateDirectory(Path.GetDirectoryName(path)!);
        await using (var stream = File.Create(path))
        {
            await formFile.CopyToAsync(stream, cancellationToken);
        }

        // When baseUrl is null the interpolation leaves it out, and the URI starts with
        // "/uploads/".
        return new FileMetaData { ContentType = formFile.ContentType, FileName = formFile.FileName, FileUri = $"{baseUrl}{RequestPath}/{storedName}" };
    }

    public override async Task<FileMetaData> EditFile(IFormFile formFile, string relativePath, string oldFileUri, string rootFolderName = null!,
        CancellationToken cancellationToken = default)
    {
        // The new URI keeps the old one's base, which is the text before the first "/uploads/";
        // without that marker, the whole old URI becomes the base.
        var metaData = await UploadFile(formFile, relativePath, baseUrl: oldFileUri.Split($"{RequestPath}/", 2)[0], cancellationToken: cancellationToken);
        await DeleteFileIfExists(oldFileUri, rootFolderName);
        return metaData;
    }

    public override Task DeleteFileIfExists(string fileUri, string rootFolderName = null!)
    {
        // The part after the first "/uploads/" is taken relative to the upload folder; a missing
        // file in an existing folder is not an error.
        File.Delete(Path.Combine(GetUploadFolder(environment, configuration), fileUri.Split($"{RequestPath}/", 2)[^1]));
        return Task.CompletedTask;
    }

    /// <summary>
    /// Creates the folder when needed and returns its full path; it is static so it can be called
    /// without an instance.
    /// </summary>
    public static string GetUploadFolder(IWebHostEnvironment environment, IConfiguration configuration) =>
        Directory.CreateDirectory(Path.Combine(environment.ContentRootPath, configuration["Files:UploadPath"] ?? "uploads")).FullName;
}
