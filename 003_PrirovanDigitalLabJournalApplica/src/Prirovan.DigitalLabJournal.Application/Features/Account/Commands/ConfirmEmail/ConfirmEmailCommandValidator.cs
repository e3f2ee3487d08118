/*
 * Requires a non-empty UserName and Code on a ConfirmEmailCommand, with a localized message for
 * each missing value; NotEmpty treats null, empty and whitespace-only strings as missing.
 */
using FluentValidation;
using Microsoft.Extensions.Localization;

namespace Prirovan.DigitalLabJournal.Application.Features.Account.Commands.ConfirmEmail;

public sealed class ConfirmEmailCommandValidator : AbstractValidator<ConfirmEmailCommand>
{
    public ConfirmEmailCommandValidator(IStringLocalizer<ConfirmEmailCommandValidator> localizer)
    {
        RuleFor(v => v.UserName)
            .Cascade(CascadeMode.Stop)
            .NotEmpty()
            .WithMessage(localizer["Username is required."]);

        RuleFor(v => v.Code)
            .Cascade(CascadeMode.Stop)
            .NotEmpty()
            .WithMessage(localizer["Code is required."]);
    }
}
