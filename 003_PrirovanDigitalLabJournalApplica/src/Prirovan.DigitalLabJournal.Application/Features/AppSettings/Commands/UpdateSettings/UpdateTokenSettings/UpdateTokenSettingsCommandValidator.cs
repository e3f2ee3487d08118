/*
 * Requires each lifetime, when present, to be above zero, so values such as 0 or -5 are rejected
 * with a localized message. FluentValidation's comparison rules pass a null value, so null
 * lifetimes get through.
 */
using FluentValidation;
using Microsoft.Extensions.Localization;

namespace Prirovan.DigitalLabJournal.Application.Features.AppSettings.Commands.UpdateSettings.UpdateTokenSettings;

public sealed class UpdateTokenSettingsCommandValidator : AbstractValidator<UpdateTokenSettingsCommand>
{
    public UpdateTokenSettingsCommandValidator(IStringLocalizer<UpdateTokenSettingsCommandValidator> localizer)
    {
        RuleFor(v => v.AccessTokenTimeSpan)
            .GreaterThan(0).WithMessage(localizer["The access token lifetime must be greater than zero."]);

        RuleFor(v => v.RefreshTokenTimeSpan)
            .GreaterThan(0).WithMessage(localizer["The refresh token lifetime must be greater than zero."]);
    }
}
