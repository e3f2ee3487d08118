/*
 * Validates the forgot-password command's Email with FluentValidation. The rules run in order: not
 * empty, email format, at most 100 characters, then at least 6 characters. CascadeMode.Stop ends
 * checking at the first rule that fails, so an empty value reports only the required message.
 */
using FluentValidation;
using Microsoft.Extensions.Localization;

namespace Prirovan.DigitalLabJournal.Application.Features.Account.Commands.ForgotPassword;

public sealed class ForgetPasswordValidator : AbstractValidator<ForgetPasswordCommand>
{
    public ForgetPasswordValidator(IStringLocalizer<ForgetPasswordValidator> localizer)
    {
        RuleFor(v => v.Email)
           .Cascade(CascadeMode.Stop)
           .NotEmpty()
           .WithMessage(localizer["Username is required."])
           .EmailAddress()
           .WithMessage(v => localizer["Username '{0}' is invalid, can only contain letters or digits.", v.Email])
           .MaximumLength(100)
           .WithMessage(localizer["Username must not exceed 200 characters."])
           .MinimumLength(6)
           .WithMessage(localizer["Username must be at least 6 characters."]);
    }
}
