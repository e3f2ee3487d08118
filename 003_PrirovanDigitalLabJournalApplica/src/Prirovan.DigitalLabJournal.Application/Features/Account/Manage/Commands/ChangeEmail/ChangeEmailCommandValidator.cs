/*
 * Checks NewEmail in order: present, an AspNetCore-compatible e-mail format, then at most 100
 * characters. Cascade.Stop reports only the first rule that fails.
 */
using FluentValidation;
using Microsoft.Extensions.Localization;

namespace Prirovan.DigitalLabJournal.Application.Features.Account.Manage.Commands.ChangeEmail;

public sealed class ChangeEmailCommandValidator : AbstractValidator<ChangeEmailCommand>
{
    public ChangeEmailCommandValidator(IStringLocalizer<ChangeEmailCommandValidator> localizer)
    {
        RuleFor(v => v.NewEmail)
            .Cascade(CascadeMode.Stop)
            .NotEmpty().WithMessage(localizer["New email is required."])
            .EmailAddress(FluentValidation.Validators.EmailValidationMode.AspNetCoreCompatible)
            .WithMessage(v => localizer["Email '{0}' is invalid.", v.NewEmail])
            .MaximumLength(100).WithMessage(localizer["Email must not exceed 100 characters."]);
    }
}
