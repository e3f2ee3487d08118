/*
 * Abstract base that other types inherit to carry creation and modification timestamps and author
 * strings.
 */
namespace Prirovan.DigitalLabJournal.Client.Models;

public abstract class AuditableDto
{
    public DateTimeOffset CreatedOn { get; set; }
    public string CreatedBy { get; set; }
    public DateTimeOffset? ModifiedOn { get; set; }
    public string ModifiedBy { get; set; }
}
