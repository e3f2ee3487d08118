/*
 * Checks an add-journal request with FluentValidation and reports localized messages. Each rule
 * takes its message template and display name from the localizer, and FluentValidation fills
 * {PropertyName}, {MinLength} and similar placeholders.
 */
using FluentValidation;
using Microsoft.Extensions.Localization;

namespace Prirovan.DigitalLabJournal.Application.Journals;

public class AddJournalBasicValidator : AbstractValidator<AddJournalApiRequest>
{
    public AddJournalBasicValidator(IStringLocalizer<AddJournalApiRequest> localizer)
    {
        // CascadeMode.Stop means an empty name yields only the "enter" message; the length check
        // (3 to 100) is skipped.
        RuleFor(v => v.Name)
            .Cascade(CascadeMode.Stop)
            .NotEmpty()
            .WithMessage(localizer["Please enter a {PropertyName}"])
            .Length(3, 100)
            .WithMessage(localizer["Please ensure that {PropertyName} is between {MinLength} and {MaxLength} characters long ({TotalLength} characters entered)"])
            .WithName(localizer["name"]);

        RuleFor(v => v.QMCode)
            .Cascade(CascadeMode.Stop)
            .NotEmpty()
            .WithMessage(localizer["Please enter a {PropertyName}"])
            .Length(2, 20)
            .WithMessage(localizer["Please ensure that {PropertyName} is between {MinLength} and {MaxLength} characters long ({TotalLength} characters entered)"])
            .WithName(localizer["QM-Code"]);

        // For a Guid, NotEmpty rejects Guid.Empty, so a request that never set the department
        // fails here.
        RuleFor(v => v.DepartmentId)
            .NotEmpty()
            .WithMessage(localizer["Please enter a {PropertyName}"])
            .WithName(localizer["department"]);
    }
}
