/*
 * Validates one row value of an add-row request: the column name must not be empty, with message
 * and field name localized for AddJournalRowApiRequest.
 */
using FluentValidation;
using Microsoft.Extensions.Localization;
using Prirovan.DigitalLabJournal.Application.JournalRows.AddJournalRow;

namespace Prirovan.DigitalLabJournal.Application.JournalRows.RowValueApi;

public sealed class AddJournalRowValueBasicValidator : AbstractValidator<RowValueApiRequest>
{
    public AddJournalRowValueBasicValidator(IStringLocalizer<AddJournalRowApiRequest> localizer)
    {
        // NotEmpty rejects null, empty and whitespace-only strings.
        RuleFor(v => v.ColumnName)
            .NotEmpty()
            .WithMessage(localizer["Please specify a '{PropertyName}'"])
            .WithName(localizer["Column Name"]);
    }
}
