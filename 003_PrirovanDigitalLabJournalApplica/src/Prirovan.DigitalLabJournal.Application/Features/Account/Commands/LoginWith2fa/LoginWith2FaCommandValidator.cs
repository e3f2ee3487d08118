/*
 * Limits the two-factor code to 6 or 7 characters, which fits six digits plus one space or hyphen
 * that the handler later strips; the Stop cascade reports only the first failed check.
 */
using FluentValidation;
using Microsoft.Extensions.Localization;

namespace Prirovan.DigitalLabJournal.Application.Features.Account.Commands.LoginWith2fa;

public sealed class LoginWith2FaCommandValidator : AbstractValidator<LoginWith2FaCommand>
{
    public LoginWith2FaCommandValidator(IStringLocalizer<LoginWith2FaCommandValidator> localizer)
    {
        RuleFor(v => v.TwoFactorCode)
          .Cascade(CascadeMode.Stop)
          .NotEmpty()
          .WithMessage(localizer["Two factor authentication code is required."])
          .MinimumLength(6)
          .WithMessage(localizer["Two factor authentication code must be at least 6 character long."])
          .MaximumLength(7)
          .WithMessage(localizer["Two factor authentication code must not exceed 7 characters."]);
    }
}
