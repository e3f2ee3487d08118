/*
 * Validates a CreateUserCommand with FluentValidation and returns localized messages. Name,
 * surname and email are always checked. The password and its confirmation are checked only when no
 * random password is requested. The pin and pattern, with their confirmations, are checked only
 * when supplied. Cascade Stop on a chain reports only the first failing rule of that chain.
 */
using FluentValidation;
using Microsoft.Extensions.Localization;

namespace Prirovan.DigitalLabJournal.Application.Features.Identity.Users.Commands.CreateUser;

public sealed class CreateUserCommandValidator : AbstractValidator<CreateUserCommand>
{
    public CreateUserCommandValidator(IStringLocalizer<CreateUserCommandValidator> localizer)
    {
        RuleFor(v => v.Name)
            .Cascade(CascadeMode.Stop)
            .NotEmpty()
                .WithMessage(localizer["First name is required."]);

        RuleFor(v => v.Surname)
            .NotEmpty()
                .WithMessage(localizer["Last name is required."]);

        RuleFor(v => v.Email)
            .Cascade(CascadeMode.Stop)
            .NotEmpty()
                .WithMessage(localizer["Username is required."])
            .EmailAddress(FluentValidation.Validators.EmailValidationMode.AspNetCoreCompatible)
                .WithMessage(v => localizer["Username '{0}' is invalid, can only contain letters or digits.", v.Email])
            .MaximumLength(100)
                .WithMessage(localizer["Username must not exceed 100 characters."])
            .MinimumLength(6)
                .WithMessage(localizer["Username must be at least 6 characters."]);

        RuleFor(v => v.Password)
             .Cascade(CascadeMode.Stop)
             .NotEmpty()
                 .WithMessage(localizer["Password is required."])
             .MaximumLength(100)
                 .WithMessage(localizer["Password must not exceed 100 characters."])
             .MinimumLength(6)
                 .WithMessage(localizer["Password must be at least 6 characters."])
             .When(v => !v.SetRandomPassword);

        // Runs only when the password is checked and non-blank, so a missing password yields its
        // own error without an extra mismatch error here.
        RuleFor(v => v.ConfirmPassword)
            .Cascade(CascadeMode.Stop)
            .NotEmpty()
                .WithMessage(localizer["Confirm Password is required."])
            .Equal(v => v.Password)
                .WithMessage(localizer["The password and confirmation password do not match."])
            .When(v => !v.SetRandomPassword && !string.IsNullOrWhiteSpace(v.Password));

        // An empty pin skips these rules entirely. int.TryParse also accepts a leading sign or
        // surrounding spaces. A 10-digit value above 2147483647 passes the length rules but fails
        // the number check.
        RuleFor(v => v.PasswordPin)
            .Cascade(CascadeMode.Stop)
            .MinimumLength(4)
                .WithMessage(localizer["Pin code must be at least 4 characters."])
            .MaximumLength(10)
                .WithMessage(localizer["Pin code must not exceed 10 characters."])
            .Must(o =>
            {
                return int.TryParse(o, out int a);
            })
            .WithMessage(localizer["Pin code must be number."])
            .When(v => !string.IsNullOrEmpty(v.PasswordPin));

        // Without Cascade Stop, an empty confirmation for a non-blank pin reports both the
        // required message and the mismatch message.
        RuleFor(v => v.ConfirmPasswordPin)
            .NotEmpty()
                .WithMessage(localizer["The Confirm Pin code is required when Pin code is not empty."])
            .Equal(v => v.PasswordPin)
                .WithMessage(localizer["The Pin code and confirmation Pin code do not match."])
            .When(v => !string.IsNullOrWhiteSpace(v.PasswordPin));

        // The pattern gets the same length and numeric rules as the pin, applied only when a
        // pattern is given.
        RuleFor(v => v.PasswordPattern)
            .Cascade(CascadeMode.Stop)
            .MinimumLength(4)
                .WithMessage(localizer["Pattern must be at least 4 characters."])
            .MaximumLength(10)
                .WithMessage(localizer["Pattern must not exceed 10 characters."])
            .Must(o =>
            {
                return int.TryParse(o, out int a);
            })
            .WithMessage(localizer["Pattern must be number."])
            .When(v => !string.IsNullOrEmpty(v.PasswordPattern));

        RuleFor(v => v.ConfirmPasswordPattern)
            .NotEmpty()
                .WithMessage(localizer["The Confirm Pattern is required when Pattern is not empty."])
            .Equal(v => v.PasswordPattern)
                .WithMessage(localizer["The Pattern and confirmation Pattern do not match."])
            .When(v => !string.IsNullOrWhiteSpace(v.PasswordPattern));
    }
}
