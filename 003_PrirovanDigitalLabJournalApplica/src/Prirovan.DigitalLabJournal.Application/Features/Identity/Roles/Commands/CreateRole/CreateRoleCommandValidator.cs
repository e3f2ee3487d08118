/*
 * Requires a role name: a null, empty or whitespace-only Name fails NotEmpty with a localized
 * message.
 */
using FluentValidation;
using Microsoft.Extensions.Localization;

namespace Prirovan.DigitalLabJournal.Application.Features.Identity.Roles.Commands.CreateRole;

public sealed class CreateRoleCommandValidator : AbstractValidator<CreateRoleCommand>
{
    public CreateRoleCommandValidator(IStringLocalizer<CreateRoleCommandValidator> localizer)
    {
        RuleFor(v => v.Name)
            .NotEmpty().WithMessage(localizer["Role name is required."]);
    }
}
