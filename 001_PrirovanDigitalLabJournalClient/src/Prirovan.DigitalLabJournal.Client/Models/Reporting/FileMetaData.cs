/*
 * Describes a file by content type, name, URI and a default flag.
 */
namespace Prirovan.DigitalLabJournal.Client.Models.Reporting;

public sealed class FileMetaData
{
    public string ContentType { get; set; }
    public string FileName { get; set; }
    public string FileUri { get; set; }
    public bool IsDefault { get; set; }
}
