/*
 * Requires a current password and a new password of at most 100 characters, and requires the
 * confirmation to equal the new password. Other password rules are left to the user manager. When
 * both new and confirmation are empty, only the "required" message appears, because empty equals
 * empty.
 */
using FluentValidation;
using Microsoft.Extensions.Localization;

namespace Prirovan.DigitalLabJournal.Application.Features.Account.Manage.Commands.ChangePassword;

public sealed class ChangePasswordCommandValidator : AbstractValidator<ChangePasswordCommand>
{
    public ChangePasswordCommandValidator(IStringLocalizer<ChangePasswordCommandValidator> localizer)
    {
        RuleFor(v => v.OldPassword)
            .NotEmpty().WithMessage(localizer["Current password is required."]);

        RuleFor(v => v.NewPassword)
            .Cascade(CascadeMode.Stop)
            .NotEmpty().WithMessage(localizer["New password is required."])
            .MaximumLength(100).WithMessage(localizer["Password must not exceed 100 characters."]);

        RuleFor(v => v.ConfirmNewPassword)
            .Equal(v => v.NewPassword).WithMessage(localizer["The new password and confirmation password do not match."]);
    }
}
