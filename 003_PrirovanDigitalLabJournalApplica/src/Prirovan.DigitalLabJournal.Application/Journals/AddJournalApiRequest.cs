/*
 * Carries the name, QM code and department of a journal to add.
 */
namespace Prirovan.DigitalLabJournal.Application.Journals;

public sealed record AddJournalApiRequest
{
    public string Name { get; set; }
    public string QMCode { get; set; }
    public Guid DepartmentId { get; set; }
}
