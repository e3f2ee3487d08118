/*
 * Holds a stored file for a user: an identifier, the file's name and the URI where it can be
 * found.
 */
namespace Prirovan.DigitalLabJournal.Application.Entities.Identity;

public class DrasalixUserAttachment
{
    public Guid Id { get; set; }
    public string FileName { get; set; } = string.Empty;
    public string FileUri { get; set; } = string.Empty;
}
