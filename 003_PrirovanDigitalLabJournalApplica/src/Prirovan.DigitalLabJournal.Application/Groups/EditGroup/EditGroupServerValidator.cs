/*
 * Adds database-backed rules to the basic group-edit validation. Separate rules check that the
 * group and the department exist. A custom rule then checks the name against the department's
 * groups, passing the group id as well. It also checks that every listed journal exists and that
 * all the journals share one department equal to the group's. The custom checks return at their
 * first failure, while the separate existence rules still report on their own.
 */
using FluentValidation;

using Prirovan.DigitalLabJournal.Application.Database.Abstractions.Journals;
using Prirovan.DigitalLabJournal.Application.Common.Contracts.Validation;

using Microsoft.Extensions.Localization;

namespace Prirovan.DigitalLabJournal.Application.Groups.EditGroup;

public class EditGroupServerValidator : EditGroupBasicValidator, IServerSideValidation
{
    public EditGroupServerValidator(IStringLocalizer<EditGroupApiRequest> localizer, IJournalServiceLocator journalServiceLocator) : base(localizer)
    {
        // Group existence and department existence are separate rules, so both can fail in one
        // request alongside a failure from the custom rule.
        RuleFor(v => v.GroupId)
            .Must(v => journalServiceLocator.GroupRepository.CheckGroupExistsInDatabase(v))
            .WithMessage(_ => localizer["Group with id '{0}' does not exist", _.GroupId]);

        RuleFor(v => v.DepartmentId)
            .Must(v => journalServiceLocator.DepartmentRepository.CheckDepartmentExists(v))
            .WithMessage(_ => localizer["Department with id '{0}' does not exist", _.DepartmentId]);
        
        RuleFor(v => v)
            .Custom((editGroupApiRequest, context) =>
            {
                // The group's own id goes to the lookup together with the trimmed name; a null
                // name is looked up as an empty string.
                if (journalServiceLocator.GroupRepository.CheckNameExist(editGroupApiRequest.GroupId, editGroupApiRequest.DepartmentId, editGroupApiRequest.Name?.Trim() ?? string.Empty))
                {
                    var errorMessage = localizer["Group with name '{0}' already exists in this department", editGroupApiRequest.Name];

                    context.AddFailure(nameof(EditGroupApiRequest.Name), (string)errorMessage);

                    return;
                }
                
                // An empty journal list ends the custom rule, so a group may be saved with no
                // journals.
                if (editGroupApiRequest.JournalIds.Count == 0)
                {
                    return;
                }

                var journals = journalServiceLocator.JournalRepository.Get(editGroupApiRequest.JournalIds);

                // Fewer journals returned than ids requested means some ids are unknown. Except
                // collects those ids for the message.
                if (editGroupApiRequest.JournalIds.Count != journals.Count)
                {
                    var journalIdsFromDb = journals.Select(o => o.Id!.Value);

                    var inexistentJournalIds = editGroupApiRequest
                        .JournalIds
                        .Except(journalIdsFromDb);

                    var inexistentJournalIdsString = string.Join(", ", inexistentJournalIds);

                    var errorMessage = localizer["Journal with id(s) '{0}' does not exists", inexistentJournalIdsString];

                    context.AddFailure(nameof(EditGroupApiRequest.JournalIds), (string)errorMessage);

                    return;
                }
                
                var departmentIdsFromJournals = journals.Select(o => o.DepartmentId).Distinct();

                // Distinct department ids above one means the journals span several departments.
                // This is rejected before the group's own department is compared.
                if (departmentIdsFromJournals.Count() > 1)
                {
                    var errorMessage = localizer["Journals should be in the same department"];

                    context.AddFailure(nameof(EditGroupApiRequest.JournalIds), (string)errorMessage);

                    return;
                }

                // Reached only with exactly one distinct department, so First is that shared
                // department.
                if (editGroupApiRequest.DepartmentId != departmentIdsFromJournals.First())
                {
                    var errorMessage = localizer["Group and Journals should be in the same department"];

                    context.AddFailure(nameof(EditGroupApiRequest.DepartmentId), (string)errorMessage);

                    return;
                }
            });
    }
}
