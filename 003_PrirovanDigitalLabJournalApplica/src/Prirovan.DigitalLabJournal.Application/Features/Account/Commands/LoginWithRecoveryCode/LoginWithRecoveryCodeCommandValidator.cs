/*
 * Requires a recovery code on LoginWithRecoveryCodeCommand and gives a localized message when it
 * is null, empty or whitespace.
 */
using FluentValidation;
using Microsoft.Extensions.Localization;

namespace Prirovan.DigitalLabJournal.Application.Features.Account.Commands.LoginWithRecoveryCode;

public sealed class LoginWithRecoveryCodeCommandValidator : AbstractValidator<LoginWithRecoveryCodeCommand>
{
    public LoginWithRecoveryCodeCommandValidator(IStringLocalizer<LoginWithRecoveryCodeCommandValidator> localizer)
    {
        RuleFor(v => v.RecoveryCode)
           .Cascade(CascadeMode.Stop)
           .NotEmpty()
           .WithMessage(localizer["Recovery Code is required."]);
    }
}
