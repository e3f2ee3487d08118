/*
 * Holds the FluentValidation rules for an add-group request, with messages taken from the
 * localizer. The department Guid must be non-empty, the name must be 3 to 100 characters, and the
 * journal id list may not repeat an id.
 */
using FluentValidation;
using Microsoft.Extensions.Localization;

namespace Prirovan.DigitalLabJournal.Application.Groups.AddGroups;

public class AddGroupBasicValidator : AbstractValidator<AddGroupApiRequest>
{
    public AddGroupBasicValidator(IStringLocalizer<AddGroupApiRequest> localizer)
    {
        // Guid.Empty counts as empty, so a missing department id fails here.
        RuleFor(v => v.DepartmentId)
                   .NotEmpty()
                   .WithMessage(localizer["Please enter a {PropertyName}"])
                   .WithName(localizer["Department"]);

        RuleFor(v => v.Name)
            .Cascade(CascadeMode.Stop)
            .NotEmpty()
            .WithMessage(localizer["Please enter a {PropertyName}"])
            .Length(3,100)
            .WithMessage(localizer["Please ensure that {PropertyName} is between {MinLength} and {MaxLength} characters long ({TotalLength} characters entered)"])
            .WithName(localizer["Name"]);

        RuleFor(v => v.JournalIds).Custom((addGroupApiRequest, context) =>
        {
            // An empty journal list is accepted and skips the duplicate check.
            if(addGroupApiRequest.Count == 0)
            {
                return;
            }

            // Grouping by value reports each repeated id once, so [a, b, a, a] lists only a.
            var duplicates = addGroupApiRequest
                .GroupBy(o => o)
                .Where(o => o.Count() > 1)
                .Select(o => o.Key);

            if(duplicates.Any())
            {
                var ids = string.Join(", ", duplicates);

                var message = localizer["Journals with ids: '{0}' are duplicates",ids];

                context.AddFailure(message);
            }
        });
    }
}
