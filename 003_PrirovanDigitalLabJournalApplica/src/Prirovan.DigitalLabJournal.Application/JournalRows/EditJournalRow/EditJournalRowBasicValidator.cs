/*
 * Checks the shape of an edit-row request without touching storage. The journal, version and row
 * ids and the reason must be non-empty, and the value list must be non-empty. Each entry must also
 * be non-empty and is passed to a per-value validator built with the same localizer. Messages and
 * property names all come from the localizer.
 */
using FluentValidation;
using Microsoft.Extensions.Localization;
using Prirovan.DigitalLabJournal.Application.JournalRows.RowValueApi;

namespace Prirovan.DigitalLabJournal.Application.JournalRows.EditJournalRow;

public class EditJournalRowBasicValidator : AbstractValidator<EditJournalRowApiRequest>
{
    public EditJournalRowBasicValidator(IStringLocalizer<EditJournalRowApiRequest> localizer)
    {
        RuleFor(v => v.JournalId)
            .NotEmpty().WithMessage(localizer["Please choose a {PropertyName}"]).WithName(localizer["journal"]);

        RuleFor(v => v.VersionId)
            .NotEmpty().WithMessage(localizer["Please choose a {PropertyName}"]).WithName(localizer["version"]);

        RuleFor(v => v.RowId)
            .NotEmpty().WithMessage(localizer["Please choose a {PropertyName}"]).WithName(localizer["row"]);

        RuleFor(v => v.Reason)
            .NotEmpty().WithMessage(localizer["Please choose a {PropertyName}"]).WithName(localizer["reason"]);
        
        RuleFor(v => v.Values)
            .NotEmpty().WithMessage(localizer["Please enter {PropertyName}"]).WithName(localizer["rows"]);
        
        // Each element of Values is checked on its own, so a null entry fails here with the
        // localized name "rows", while the whole-list rule above only catches an empty list.
        RuleForEach(v => v.Values)
            .NotEmpty().WithMessage(localizer["Please make sure {PropertyName} has value"]).WithName(localizer["rows"])
            .SetValidator(new EditJournalRowValueBasicValidator(localizer));
    }
}
