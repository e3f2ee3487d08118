/*
 * Validates one row value of an edit-row request: the column name must not be empty, with message
 * and field name localized for EditJournalRowApiRequest.
 */
using FluentValidation;
using Microsoft.Extensions.Localization;
using Prirovan.DigitalLabJournal.Application.JournalRows.EditJournalRow;

namespace Prirovan.DigitalLabJournal.Application.JournalRows.RowValueApi;

public sealed class EditJournalRowValueBasicValidator : AbstractValidator<RowValueApiRequest>
{
    public EditJournalRowValueBasicValidator(IStringLocalizer<EditJournalRowApiRequest> localizer)
    {
        // NotEmpty rejects null, empty and whitespace-only strings.
        RuleFor(v => v.ColumnName)
            .NotEmpty()
            .WithMessage(localizer["Please specify a '{PropertyName}'"])
            .WithName(localizer["Column Name"]);
    }
}
