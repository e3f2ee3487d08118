/*
 * Validates a single-violation edit request in two layers. The basic validator checks that an ID
 * and a reason or action text are present. The server validator gets those same rules through its
 * base constructor and adds a repository lookup. The lookup rejects a violation that does not
 * exist or is already marked taken care of, so the edit is only accepted for an open violation.
 */
using FluentValidation;
using Microsoft.Extensions.Localization;
using Prirovan.DigitalLabJournal.Application.Common.Contracts.Validation;
using Prirovan.DigitalLabJournal.Application.Database.Abstractions.Journals;

namespace Prirovan.DigitalLabJournal.Application.Violation.EditViolation
{
    public class EditViolationReasonActionBasicValidator : AbstractValidator<EditViolationReasonActionApiRequest>
    {
        public EditViolationReasonActionBasicValidator(IStringLocalizer<EditViolationReasonActionApiRequest> localizer)
        {
            RuleFor(v => v.ViolationId)
                .NotEmpty().WithMessage(localizer["Please choose a '{PropertyName}'"])
                .WithName(localizer["Violation"]);

            RuleFor(v => v.ReasonAction)
                .NotEmpty().WithMessage(localizer["Please specify '{PropertyName}'"])
                .WithName(localizer["reason or action"]);
        }
    }
    
    public sealed class EditViolationReasonActionServerValidator : EditViolationReasonActionBasicValidator, IServerSideValidation
    {
        public EditViolationReasonActionServerValidator(IStringLocalizer<EditViolationReasonActionApiRequest> localizer, IJournalServiceLocator journalServiceLocator) : base(localizer)
        {
            // The rule targets the whole request so it can read the ID and report its failures
            // under the ViolationId property name.
            RuleFor(v => v)
                .Custom((editViolationRequest, context) =>
                {
                    var violation = journalServiceLocator.ViolationRepository.Get(editViolationRequest.ViolationId);

                    if (violation == null)
                    {
                        context.AddFailure("ViolationId", 
                            localizer["Violation with ID '{0}' does not exist", editViolationRequest.ViolationId]);
                        return;
                    }

                    // A violation already taken care of cannot be edited here;
                    // ViolationsManager.DeleteReason is what clears that state.
                    if (violation.TookCareOfThis)
                    {
                        context.AddFailure("ViolationId", 
                            localizer["Violation with ID '{0}' is already taken care of", editViolationRequest.ViolationId]);
                        return;
                    }
                });
        }
    }
}
