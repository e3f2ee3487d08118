/*
 * Uploads, replaces and deletes files in one blob container under generated names; each operation
 * first gets the container and creates it if it is missing.
 */
using Azure.Storage.Blobs;
using Azure.Storage.Blobs.Models;
using Prirovan.DigitalLabJournal.Application.Common.Models;

namespace Prirovan.DigitalLabJournal.Server.Services.Storage;

/// <summary>
/// Stores files as blobs in the container "Files:AzureContainer" of the storage account "Files:AzureConnectionString", created on first
/// use with public read access to its blobs, so that a blob's URL is readable by the browser.
/// </summary>
internal sealed class AzureFileStorageService(IConfiguration configuration) : FileStorageService
{
    public override async Task<FileMetaData> UploadFile(IFormFile formFile, string relativePath, bool fileRenameAllowed = false, string baseUrl = null!,
        CancellationToken cancellationToken = default)
    {
        var container = await GetContainerAsync(cancellationToken);
        // The blob name is the relative path, a new Guid as 32 hex digits, and the original
        // extension, with Windows backslashes turned into slashes: "a\b" and "x.png" give
        // "a/b/<guid>.png".
        var blob = container.GetBlobClient(Path.Combine(relativePath, $"{Guid.NewGuid():N}{Path.GetExtension(formFile.FileName)}").Replace('\\', '/'));
        await using (var stream = formFile.OpenReadStream())
        {
            await blob.UploadAsync(stream, new BlobHttpHeaders { ContentType = formFile.ContentType }, cancellationToken: cancellationToken);
        }

        // FileName keeps the uploader's name, while FileUri points to the generated blob.
        return new FileMetaData { ContentType = formFile.ContentType, FileName = formFile.FileName, FileUri = blob.Uri.ToString() };
    }

    public override async Task<FileMetaData> EditFile(IFormFile formFile, string relativePath, string oldFileUri, string rootFolderName = null!,
        CancellationToken cancellationToken = default)
    {
        // The new blob is uploaded before the old one is deleted, so a failed upload leaves the
        // old file in place.
        var uploaded = await UploadFile(formFile, relativePath, cancellationToken: cancellationToken);
        await DeleteFileIfExists(oldFileUri, rootFolderName);
        return uploaded;
    }

    public override async Task DeleteFileIfExists(string fileUri, string rootFolderName = null!)
    {
        var container = await GetContainerAsync(CancellationToken.None);
        // Only the blob name is taken from the URI, and the blob is looked up in the configured
        // container; a missing blob is not an error.
        await container.GetBlobClient(new BlobUriBuilder(new Uri(fileUri)).BlobName).DeleteIfExistsAsync();
    }

    private async Task<BlobContainerClient> GetContainerAsync(CancellationToken cancellationToken)
    {
        // A new client is created on every call, and the container name defaults to "uploads".
        var container = new BlobContainerClient(configuration["Files:AzureConnectionString"], configuration["Files:AzureContainer"] ?? "uploads");
        await container.CreateIfNotExistsAsync(PublicAccessType.Blob, cancellationToken: cancellationToken);
        return container;
    }
}
