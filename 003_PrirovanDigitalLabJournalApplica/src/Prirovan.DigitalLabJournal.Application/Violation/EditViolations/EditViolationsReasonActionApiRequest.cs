/*
 * Carries several violation IDs and one reason or action text that is applied to all of them.
 */
namespace Prirovan.DigitalLabJournal.Application.Violation.EditViolations
{
    public class EditViolationsReasonActionApiRequest 
    {
        public IEnumerable<Guid> ViolationIds { get; set; } = new List<Guid>();
        
        public string ReasonAction { get; set; }
    }
}
