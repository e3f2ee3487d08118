/*
 * Requires Code, 6 to 7 characters long. Seven leaves room for one separator, as in "123 456",
 * which the handler strips before verification.
 */
using FluentValidation;
using Microsoft.Extensions.Localization;

namespace Prirovan.DigitalLabJournal.Application.Features.Account.Manage.Commands.EnableAuthenticator;

public sealed class EnableAuthenticatorCommandValidator : AbstractValidator<EnableAuthenticatorCommand>
{
    public EnableAuthenticatorCommandValidator(IStringLocalizer<EnableAuthenticatorCommandValidator> localizer)
    {
        RuleFor(v => v.Code)
            .Cascade(CascadeMode.Stop)
            .NotEmpty().WithMessage(localizer["Verification code is required."])
            .MinimumLength(6).WithMessage(localizer["Verification code must be at least 6 characters long."])
            .MaximumLength(7).WithMessage(localizer["Verification code must not exceed 7 characters."]);
    }
}
