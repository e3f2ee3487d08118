/*
 * Extends basic journal-version validation with checks against stored data. The journal must
 * exist, must not be locked, and must not already have an "On Released" version. A given ValidFrom
 * must fall on a later day than the latest stored ValidFrom for the journal. Each column's data
 * type must also exist. Each rule makes its own repository call.
 */
namespace Prirovan.DigitalLabJournal.Application.JournalVersions.AddJournalVersion;

using FluentValidation;

using Common.Contracts.Infrastructure.DateAndTime;
using Common.Contracts.Validation;

using Database.Abstractions.Journals;

using Microsoft.Extensions.Localization;

using JournalVersions.ColumnApi;
using DataTypes;

public sealed class AddJournalVersionServerValidator : 
    AddJournalVersionBasicValidator,
    IServerSideValidation
{
    public AddJournalVersionServerValidator(
        IStringLocalizer<AddJournalVersionApiRequest> addJournalLocalizer,
        IJournalServiceLocator journalServiceLocator,
        IDateTimeOffsetProvider dateTimeProvider,
        Func<IEnumerable<DataTypeResponse>, ColumnApiRequestBasicValidator> columnApiRequestBasicValidatorResolver) : base(addJournalLocalizer, dateTimeProvider, columnApiRequestBasicValidatorResolver)
    {
        // Existence is tested by fetching the journal through a one-element id list and checking
        // that something came back.
        RuleFor(v => v.JournalId)
            .Must(v => journalServiceLocator.JournalRepository.Get([v]).Count > 0)
            .WithMessage(_ => addJournalLocalizer["Journal with ID '{PropertyValue}' was not found"]);
        
        RuleFor(v => v.JournalId)
            .Must(v => !journalServiceLocator.JournalRepository.CheckJournalIsLocked(v))
            .WithMessage(_ => addJournalLocalizer["Journal with ID '{PropertyValue}' is locked"]);
        
        // A journal can hold only one "On Released" version at a time, so a new one is refused
        // until that version is edited or deleted.
        RuleFor(v=> v.JournalId)
            .Must(v => !journalServiceLocator.JournalVersionRepository.CheckJournalHasOnReleasedVersion(v))
            .WithMessage(_ => addJournalLocalizer["Journal with ID '{PropertyValue}' has 'On Released' version. Please edit or delete it first"]);
        
        RuleFor(v => v).Custom((addJournalVersionRequest, context) =>
        {
            // Without a ValidFrom there is nothing to compare, so the date-order check is skipped.
            if (addJournalVersionRequest.ValidFrom is null)
            {
                return;
            }
            
            var maxValidFromDate = journalServiceLocator.JournalVersionRepository.GetMaxValidFrom(addJournalVersionRequest.JournalId);

            // Only calendar dates are compared. A stored maximum on the 10th rejects a ValidFrom
            // on the 10th or earlier and accepts the 11th. A null maximum skips the check.
            if (maxValidFromDate != null && maxValidFromDate.Value.Date >= addJournalVersionRequest.ValidFrom.Value.Date)
            {
                context.AddFailure(
                    nameof(AddJournalVersionApiRequest.ValidFrom),
                    addJournalLocalizer["Valid From should be after than '{0}'", maxValidFromDate.Value.Date.ToShortDateString()]);
            }
        });

        // Every column gets its own data-type existence check, so a failure is reported against
        // the column that has it.
        RuleForEach(v => v.Columns).ChildRules(column =>
        {
            column.RuleFor(o => o.DataTypeId)
                .Must(v => journalServiceLocator.DataTypeRepository.CheckDataTypeExist(v))
                .WithMessage(addJournalLocalizer["DataType with ID '{PropertyValue} does not exist"]);
        });
    }
}
