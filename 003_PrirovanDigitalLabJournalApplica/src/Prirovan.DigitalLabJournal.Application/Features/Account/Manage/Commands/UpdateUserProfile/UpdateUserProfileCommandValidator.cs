/*
 * Name is required and at most 100 characters. Surname (at most 100) and PhoneNumber (at most 30)
 * are optional, because the maximum length rules pass on null or empty values.
 */
using FluentValidation;
using Microsoft.Extensions.Localization;

namespace Prirovan.DigitalLabJournal.Application.Features.Account.Manage.Commands.UpdateUserProfile;

public sealed class UpdateUserProfileCommandValidator : AbstractValidator<UpdateUserProfileCommand>
{
    public UpdateUserProfileCommandValidator(IStringLocalizer<UpdateUserProfileCommandValidator> localizer)
    {
        RuleFor(v => v.Name)
            .Cascade(CascadeMode.Stop)
            .NotEmpty().WithMessage(localizer["First name is required."])
            .MaximumLength(100).WithMessage(localizer["First name must not exceed 100 characters."]);

        RuleFor(v => v.Surname)
            .MaximumLength(100).WithMessage(localizer["Last name must not exceed 100 characters."]);

        RuleFor(v => v.PhoneNumber)
            .MaximumLength(30).WithMessage(localizer["Phone number must not exceed 30 characters."]);
    }
}
