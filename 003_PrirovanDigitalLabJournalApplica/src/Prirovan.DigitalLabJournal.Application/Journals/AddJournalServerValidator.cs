/*
 * Adds database checks to basic journal creation. The department must exist, the name must be
 * unused within that department, and the QMCode must be unused, with that lookup not scoped by
 * department. The three rules are independent, so one request can collect several failures.
 */
namespace Prirovan.DigitalLabJournal.Application.Journals;

using FluentValidation;

using Common.Contracts.Validation;

using Database.Abstractions.Journals;

using Microsoft.Extensions.Localization;

public sealed class AddJournalServerValidator : 
    AddJournalBasicValidator,
    IServerSideValidation
{
    public AddJournalServerValidator(
        IJournalServiceLocator journalServiceLocator,
        IStringLocalizer<AddJournalApiRequest> localizer) : base(localizer)
    {
        RuleFor(v=> v.DepartmentId)
            .Must(v => journalServiceLocator.DepartmentRepository.CheckDepartmentExists(v))
            .WithMessage(_ => localizer["Department with id '{0}' does not exists", _.DepartmentId]);

        RuleFor(v => v)
            .Custom((addJournalRequest, context) =>
            {
                // The name is passed to the lookup as given, without trimming, scoped by
                // department id.
                if (journalServiceLocator.JournalRepository.CheckJournalExist(addJournalRequest.DepartmentId, addJournalRequest.Name))
                {
                    context.AddFailure("Name", localizer["Journal with name '{0}' already exists in this department", addJournalRequest.Name]);
                }
            });
        
        // This is a separate custom rule, so a duplicate name and a duplicate QMCode are both
        // reported in the same pass.
        RuleFor(v=>v)
            .Custom((addJournalRequest, context) =>
            {
                if (journalServiceLocator.JournalRepository.CheckQmCodeExist(addJournalRequest.QMCode))
                {
                    context.AddFailure("QMCode", localizer["Journal with QM-Code '{0}' already exists", addJournalRequest.QMCode]);
                }
            });
    }
}
