/*
 * Validates a request to change the password PIN with FluentValidation, looking up each message
 * through the injected localizer. The current password is required. The current and new PINs are
 * checked only when supplied, as 4 to 10 characters that parse as an int. A nested rule rejects a
 * new PIN equal to the current one, and any new PIN must be matched by its confirmation.
 */
using FluentValidation;
using Microsoft.Extensions.Localization;

namespace Prirovan.DigitalLabJournal.Application.Features.Account.Manage.Commands.ChangePasswordPin;
public sealed class ChangePasswordPinCommandValidator : AbstractValidator<ChangePasswordPinCommand>
{
    public ChangePasswordPinCommandValidator(IStringLocalizer<ChangePasswordPinCommand> localizer)
    {
        // Runs on the whole command so the failure can be keyed to the CurrentPassword property by
        // name.
        RuleFor(v => v)
            .Custom((changePasswordPinCommand, context) =>
            {
                if (string.IsNullOrWhiteSpace(changePasswordPinCommand.CurrentPassword))
                {
                    var failureMessage = localizer["Current password is required"];
                    context.AddFailure("CurrentPassword", failureMessage);
                    return;
                }
            });

                // Skipped when blank, since the rule above already reports that case; with Cascade
                // Stop, a 150-character value yields only the maximum-length message.
                RuleFor(v => v.CurrentPassword)
                    .Cascade(CascadeMode.Stop)
                    .MaximumLength(100).WithMessage(localizer["Current Password must not exceed 100 characters."])
                    .MinimumLength(6).WithMessage(localizer["Current Password must be at least 6 characters."])
                    .When(v => !string.IsNullOrWhiteSpace(v.CurrentPassword));

                // The trailing When covers every check in the chain; "12a4" passes both length
                // checks and fails only the number check.
                RuleFor(v => v.CurrentPasswordPin)
                    .Cascade(CascadeMode.Stop)
                    .MinimumLength(4).WithMessage(localizer["Current Pin code must be at least 4 characters."])
                    .MaximumLength(10).WithMessage(localizer["Current Pin code must not exceed 10 characters."])
                    .Must(o => int.TryParse(o, out _)).WithMessage(localizer["Current Pin code must be number."])
                    .When(v => !string.IsNullOrWhiteSpace(v.CurrentPassword) && !string.IsNullOrWhiteSpace(v.CurrentPasswordPin))
                    .DependentRules(() =>
                    {
                        // Dependent rules run only when the current-PIN rule above added no
                        // failure.
                        RuleFor(v => v).Custom((changePasswordPinCommand, context) =>
                        {
                        // Equals here is an ordinal, case-sensitive string comparison; blank
                        // values return early without a failure.
                        if (string.IsNullOrWhiteSpace(changePasswordPinCommand.CurrentPasswordPin) ||
                            string.IsNullOrWhiteSpace(changePasswordPinCommand.PasswordPin) ||
                            !changePasswordPinCommand.CurrentPasswordPin.Equals(changePasswordPinCommand.PasswordPin))
                        {
                            return;
                        }

                        var failureMessage = localizer["Current PIN code and new PIN code cannot be same"];
                        context.AddFailure("PasswordPin", failureMessage);
                        });
                    });

        // A new PIN is optional; because of int.TryParse, a ten-digit value above 2147483647, such
        // as "9999999999", fails the number check.
        RuleFor(v => v.PasswordPin)
            .Cascade(CascadeMode.Stop)
            .MinimumLength(4).WithMessage(localizer["Pin code must be at least 4 characters."])
            .MaximumLength(10).WithMessage(localizer["Pin code must not exceed 10 characters."])
            .Must(o => int.TryParse(o, out _)).WithMessage(localizer["Pin code must be number."])
            .When(o => !string.IsNullOrWhiteSpace(o.PasswordPin));

        // Confirmation is required and compared only when a new PIN is given.
        RuleFor(v => v.ConfirmPasswordPin)
            .NotEmpty().WithMessage(localizer["The Confirm Pin code is required when Pin code is not empty."])
            .Equal(v => v.PasswordPin).WithMessage(localizer["The Pin code and confirmation Pin code do not match."])
            .When(o => !string.IsNullOrWhiteSpace(o.PasswordPin));
    }
}
