/*
 * Validates a role update command with FluentValidation, rejecting a missing or blank name with a
 * message looked up through the string localizer.
 */
using FluentValidation;
using Microsoft.Extensions.Localization;

namespace Prirovan.DigitalLabJournal.Application.Features.Identity.Roles.Commands.UpdateRole;

public sealed class UpdateRoleCommandValidator : AbstractValidator<UpdateRoleCommand>
{
    public UpdateRoleCommandValidator(IStringLocalizer<UpdateRoleCommandValidator> localizer)
    {
        RuleFor(v => v.Name)
            .NotEmpty().WithMessage(localizer["Role name is required."]);
    }
}
