/*
 * Carries the target violation and the reason or action text for a single-violation edit.
 */
namespace Prirovan.DigitalLabJournal.Application.Violation.EditViolation
{
    public class EditViolationReasonActionApiRequest 
    {
        public Guid ViolationId { get; set; }
        
        public string ReasonAction { get; set; }
    }
}
