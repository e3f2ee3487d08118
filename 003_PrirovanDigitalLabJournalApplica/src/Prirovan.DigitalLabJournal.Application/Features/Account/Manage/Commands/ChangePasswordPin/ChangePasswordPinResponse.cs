/*
 * Holds the localized message returned after a successful PIN change.
 */
namespace Prirovan.DigitalLabJournal.Application.Features.Account.Manage.Commands.ChangePasswordPin;
public sealed record ChangePasswordPinResponse
{
    public string SuccessMessage { get; set; }
}
