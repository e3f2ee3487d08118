/*
 * Validates an UpdateUserCommand with FluentValidation, taking every message from the localizer.
 * Email and the password, PIN and pattern pairs are checked only when their When conditions hold.
 * Each When covers every validator in its chain, so a field that is not being changed is not
 * checked at all.
 */
using FluentValidation;

using Microsoft.Extensions.Localization;

namespace Prirovan.DigitalLabJournal.Application.Features.Identity.Users.Commands.UpdateUser;

    public sealed class UpdateUserCommandValidator : AbstractValidator<UpdateUserCommand>
    {
        public UpdateUserCommandValidator(IStringLocalizer<UpdateUserCommandValidator> localizer)
        {
            RuleFor(v => v.Id)
                .Cascade(CascadeMode.Stop)
                .NotEmpty().WithMessage(localizer["Invalid user ID."]);

            RuleFor(v => v.Name)
                .Cascade(CascadeMode.Stop)
                .NotEmpty().WithMessage(localizer["First name is required."]);

            RuleFor(v => v.Email)
                .Cascade(CascadeMode.Stop)
                .EmailAddress(FluentValidation.Validators.EmailValidationMode.AspNetCoreCompatible)
                .WithMessage(v => localizer["Username '{0}' is invalid, can only contain letters or digits.", v.Email])
                .MaximumLength(100).WithMessage(localizer["Username must not exceed 100 characters."])
                .MinimumLength(6).WithMessage(localizer["Username must be at least 6 characters."])
                .When(x => !string.IsNullOrEmpty(x.Email));

            // Runs only when SetPassword is true and SetRandomPassword is false. With the Stop
            // cascade, only the first failure is reported: 'abc' passes NotEmpty and MaximumLength
            // and stops at MinimumLength.
            RuleFor(v => v.Password)
               .Cascade(CascadeMode.Stop)
               .NotEmpty().WithMessage(localizer["Password is required."])
               .MaximumLength(100).WithMessage(localizer["Password must not exceed 100 characters."])
               .MinimumLength(6).WithMessage(localizer["Password must be at least 6 characters."])
               .When(v => v.SetPassword && !v.SetRandomPassword);

            // A blank Password turns this check off, so an empty password produces only the
            // Password error and not a mismatch as well.
            RuleFor(v => v.ConfirmPassword)
               .Cascade(CascadeMode.Stop)
               .NotEmpty().WithMessage(localizer["Confirm Password is required."])
               .Equal(v => v.Password).WithMessage(localizer["The password and confirmation password do not match."])
               .When(v => v.SetPassword && !v.SetRandomPassword && !string.IsNullOrWhiteSpace(v.Password));

            // Length is checked before int.TryParse. So '9999999999' (10 characters) passes both
            // length checks but is above Int32.MaxValue 2147483647 and fails as not a number. A
            // leading sign is accepted, so '-123' passes.
            RuleFor(v => v.PasswordPin)
            .Cascade(CascadeMode.Stop)
            .MinimumLength(4).WithMessage(localizer["Pin code must be at least 4 characters."])
            .MaximumLength(10).WithMessage(localizer["Pin code must not exceed 10 characters."])
            .Must(o => int.TryParse(o, out int _)).WithMessage(localizer["Pin code must be number."])
            .When(v => v.SetPasswordPin && !string.IsNullOrWhiteSpace(v.PasswordPin));

            // This chain has no Stop cascade, so whether Equal still runs after NotEmpty fails
            // depends on the cascade mode in effect for the validator.
            RuleFor(v => v.ConfirmPasswordPin)
               .NotEmpty().WithMessage(localizer["The Confirm Pin code is required when Pin code is not empty."])
               .Equal(v => v.PasswordPin).WithMessage(localizer["The Pin code and confirmation Pin code do not match."])
               .When(v => v.SetPasswordPin && !string.IsNullOrWhiteSpace(v.PasswordPin));

            RuleFor(v => v.PasswordPattern)
          .Cascade(CascadeMode.Stop)
          .NotEmpty()
          .MinimumLength(4).WithMessage(localizer["Pattern must be at least 4 characters."])
          .MaximumLength(10).WithMessage(localizer["Pattern must not exceed 10 characters."])
          .Must(o => int.TryParse(o, out int _)).WithMessage(localizer["Pattern must be number."])
          .When(v => v.SetPasswordPattern && !string.IsNullOrWhiteSpace(v.PasswordPattern));

            RuleFor(v => v.ConfirmPasswordPattern)
               .NotEmpty().WithMessage(localizer["The Confirm Pattern is required when Pattern is not empty."])
               .Equal(v => v.PasswordPattern).WithMessage(localizer["The Pattern and confirmation Pattern do not match."])
               .When(v => v.SetPasswordPattern && !string.IsNullOrWhiteSpace(v.PasswordPattern));
        }
    }
