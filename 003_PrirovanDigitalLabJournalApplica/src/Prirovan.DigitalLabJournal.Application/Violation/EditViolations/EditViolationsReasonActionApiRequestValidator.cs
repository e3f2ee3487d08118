/*
 * Checks that a bulk edit names at least one violation and gives a reason or action text. Unlike
 * the single-violation validators, nothing here looks the violations up in the repository, so it
 * does not check whether they exist or what state they are in.
 */
using FluentValidation;
using Microsoft.Extensions.Localization;

namespace Prirovan.DigitalLabJournal.Application.Violation.EditViolations
{
    public class EditViolationsReasonActionBasicValidator : AbstractValidator<EditViolationsReasonActionApiRequest>
    {
        public EditViolationsReasonActionBasicValidator(IStringLocalizer<EditViolationsReasonActionApiRequest> localizer)
        {
            RuleFor(v => v.ViolationIds)
                .NotEmpty().WithMessage(localizer["Please choose at least one '{PropertyName}'"])
                .WithName(localizer["Violation"]);

            RuleFor(v => v.ReasonAction)
                .NotEmpty().WithMessage(localizer["Please specify '{PropertyName}'"])
                .WithName(localizer["reason or action"]);
        }
    }
}
