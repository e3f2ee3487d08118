/*
 * Adds database-backed rules to the basic group-creation validation, using repositories from the
 * journal service locator. One rule checks that the department exists. A custom rule then checks
 * that the name is unused in the department, that every listed journal exists, and that all the
 * journals share one department equal to the group's. The custom checks return at their first
 * failure, so that rule reports at most one error per request.
 */
using FluentValidation;

using Prirovan.DigitalLabJournal.Application.Database.Abstractions.Journals;
using Prirovan.DigitalLabJournal.Application.Common.Contracts.Validation;

using Microsoft.Extensions.Localization;

namespace Prirovan.DigitalLabJournal.Application.Groups.AddGroups;

public class AddGroupServerValidator : AddGroupBasicValidator,
    IServerSideValidation
{
    public AddGroupServerValidator(IStringLocalizer<AddGroupApiRequest> localizer,IJournalServiceLocator journalServiceLocator) : base(localizer)
    {
        RuleFor(v => v.DepartmentId)
            .Must(v => journalServiceLocator.DepartmentRepository.CheckDepartmentExists(v))
            .WithMessage(_ => localizer["Department with id '{0}' does not exist", _.DepartmentId]);

        // The whole request is validated as one unit because these checks need DepartmentId, Name
        // and JournalIds together.
        RuleFor(v => v)
            .Custom((addGroupApiRequest, context) =>
            {
                // The name is trimmed before the lookup, and a null name is looked up as an empty
                // string.
                if (journalServiceLocator.GroupRepository.CheckNameExist(addGroupApiRequest.DepartmentId, addGroupApiRequest.Name?.Trim() ?? string.Empty))
                {
                    var errorMessage = localizer["Group with name '{0}' already exists in this department", addGroupApiRequest.Name];

                    context.AddFailure(nameof(AddGroupApiRequest.Name), (string)errorMessage);

                    return;
                }
                
                // An empty journal list skips every remaining check, so a group can be created
                // without journals.
                if (addGroupApiRequest.JournalIds.Count == 0)
                {
                    return;
                }

                var journals = journalServiceLocator.JournalRepository
                    .Get(addGroupApiRequest.JournalIds);

                // A count mismatch means some ids were not returned. For example, if A, B and C
                // are requested and only A and C come back, the message lists B.
                if (addGroupApiRequest.JournalIds.Count != journals.Count)
                {
                    var journalIdsFromDb = journals.Select(o => o.Id!.Value);

                    var inexistentJournalIds = addGroupApiRequest
                        .JournalIds
                        .Except(journalIdsFromDb);

                    var inexistentJournalIdsString = string.Join(", ", inexistentJournalIds);

                    var errorMessage = localizer["Journal with id(s) '{0}' does not exist", inexistentJournalIdsString];

                    context.AddFailure(nameof(AddGroupApiRequest.JournalIds), (string)errorMessage);

                    return;
                }
                
                var departmentIdsFromJournals = journals.Select(o => o.DepartmentId).Distinct();

                if (departmentIdsFromJournals.Count() > 1)
                {
                    var errorMessage = localizer["Journals should be in the same department"];

                    context.AddFailure(nameof(AddGroupApiRequest.JournalIds), (string)errorMessage);

                    return;
                }

                // This is reached only when exactly one department remains, so First is the
                // department the journals share.
                if (addGroupApiRequest.DepartmentId != departmentIdsFromJournals.First())
                {
                    var errorMessage = localizer["Group and Journals should be in the same department"];

                    context.AddFailure(nameof(AddGroupApiRequest.DepartmentId), (string)errorMessage);

                    return;
                }
            });
    }
}
