/*
 * Describes a stored file by its content type, file name and URI.
 */
namespace Prirovan.DigitalLabJournal.Application.Common.Models;

public sealed class FileMetaData
{
    public string ContentType { get; set; }
    public string FileName { get; set; }
    public string FileUri { get; set; }
}
