/*
 * Requires StorageType to be a defined StorageTypes member. Any other numeric value fails with a
 * localized message that quotes that number.
 */
using FluentValidation;
using Microsoft.Extensions.Localization;

namespace Prirovan.DigitalLabJournal.Application.Features.AppSettings.Commands.UpdateSettings.UpdateFileStorageSettings;

public sealed class UpdateFileStorageSettingsCommandValidator : AbstractValidator<UpdateFileStorageSettingsCommand>
{
    public UpdateFileStorageSettingsCommandValidator(IStringLocalizer<UpdateFileStorageSettingsCommandValidator> localizer)
    {
        RuleFor(v => v.StorageType)
            .IsInEnum().WithMessage(v => localizer["The storage type '{0}' is not offered by this server.", (int)v.StorageType]);
    }
}
