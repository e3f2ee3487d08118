/*
 * Adds stored-data checks to basic journal-version editing. The journal must exist and be
 * unlocked. A custom rule then loads the version and requires it to exist, not to be released as
 * of today, and not to hold rows while it has a release date. Any given ValidFrom must be on a
 * later day than the maximum the repository returns for the journal and version. Each column's
 * data type must exist. The custom rule returns at its first failure, in that order.
 */
namespace Prirovan.DigitalLabJournal.Application.JournalVersions.EditJournalVersion;

using FluentValidation;

using Common.Contracts.Infrastructure.DateAndTime;
using Common.Contracts.Validation;

using Database.Abstractions.Journals;

using Microsoft.Extensions.Localization;

using JournalVersions.ColumnApi;
using DataTypes;

public sealed class EditJournalVersionServerValidator : 
    EditJournalVersionBasicValidator,
    IServerSideValidation
{
    public EditJournalVersionServerValidator(
        IStringLocalizer<EditJournalVersionApiRequest> editJournalLocalizer,
        IJournalServiceLocator journalServiceLocator,
        IDateTimeOffsetProvider dateTimeProvider,
        Func<IEnumerable<DataTypeResponse>, ColumnApiRequestBasicValidator> columnApiRequestBasicValidatorResolver) : base(editJournalLocalizer, dateTimeProvider, columnApiRequestBasicValidatorResolver)
    {
        RuleFor(v => v.JournalId)
            .Must(v => journalServiceLocator.JournalRepository.Get([v]).Count > 0)
            .WithMessage(_ => editJournalLocalizer["Journal with ID '{PropertyValue}' was not found"]);
        
        RuleFor(v => v.JournalId)
            .Must(v => !journalServiceLocator.JournalRepository.CheckJournalIsLocked(v))
            .WithMessage(_ => editJournalLocalizer["Journal with ID '{PropertyValue}' is locked"]);

        RuleFor(v => v).Custom((updateJournalVersionRequest, context) =>
        {
            // The version is looked up by journal id and version id together, and every later
            // check reads fields from it.
            var journalVersion = journalServiceLocator.JournalVersionRepository
                .GetVersion(updateJournalVersionRequest.JournalId, updateJournalVersionRequest.VersionId);
            
            if (journalVersion is null)
            {
                context.AddFailure(
                    nameof(EditJournalVersionApiRequest.VersionId), 
                    editJournalLocalizer["Version with ID '{0}' does not exist", updateJournalVersionRequest.VersionId]);
                // Returning here is needed because the following checks read ReleasedOn from the
                // version.
                return;
            }
            
            // ReleasedOn is compared with the start of the current day. A ReleasedOn at or before
            // midnight today blocks the edit, while a later time today or any future date passes
            // on to the next check.
            if (journalVersion.ReleasedOn is not null && journalVersion.ReleasedOn <= dateTimeProvider.GetNow().Date)
            {
                context.AddFailure(
                    nameof(EditJournalVersionApiRequest.VersionId), 
                    editJournalLocalizer["Version with ID '{0}' has already been released", updateJournalVersionRequest.VersionId]);
                return;
            }
            
            // Only a version with a future release date gets this far with ReleasedOn set. If it
            // already has rows it is rejected too, while a version with no release date may have
            // rows.
            if (journalVersion.ReleasedOn is not null && journalServiceLocator.JournalRowRepository.CheckVersionHasRow(updateJournalVersionRequest.VersionId))
            {
                context.AddFailure(
                    nameof(EditJournalVersionApiRequest.VersionId), 
                    editJournalLocalizer["Version with ID '{0}' has already been released and has row(s)", updateJournalVersionRequest.VersionId]);
                return;
            }
            
            // ValidFrom is checked only when supplied. The repository call also receives the
            // version id being edited.
            if (updateJournalVersionRequest.ValidFrom != null)
            {
                var maxValidFromDate = journalServiceLocator.JournalVersionRepository.GetMaxValidFrom(updateJournalVersionRequest.JournalId, updateJournalVersionRequest.VersionId);

                // Dates alone are compared: a stored maximum on the 10th rejects the 10th and
                // accepts the 11th. A null maximum passes.
                if (maxValidFromDate != null && maxValidFromDate.Value.Date >= updateJournalVersionRequest.ValidFrom.Value.Date)
                {
                    context.AddFailure(
                        nameof(EditJournalVersionApiRequest.ValidFrom),
                        editJournalLocalizer["Valid From should be after than '{0}'", maxValidFromDate.Value.Date.ToShortDateString()]);
                }
            }
        });

        // Each column is checked for a known data type and reports its own failure.
        RuleForEach(v => v.Columns).ChildRules(column =>
        {
            column.RuleFor(o => o.DataTypeId)
                .Must(v => journalServiceLocator.DataTypeRepository.CheckDataTypeExist(v))
                .WithMessage(editJournalLocalizer["DataType with ID '{PropertyValue} does not exist"]);
        });
    }
}
