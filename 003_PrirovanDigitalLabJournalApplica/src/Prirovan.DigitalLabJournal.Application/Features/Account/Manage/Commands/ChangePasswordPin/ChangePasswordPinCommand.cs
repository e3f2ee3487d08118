/*
 * Carries a request to replace the signed-in user's PIN, with the current password or current PIN
 * as proof, plus the new PIN twice.
 */
using MediatR;
using Prirovan.DigitalLabJournal.Application.Common.Models;

namespace Prirovan.DigitalLabJournal.Application.Features.Account.Manage.Commands.ChangePasswordPin;
public sealed record ChangePasswordPinCommand : IRequest<Result<ChangePasswordPinResponse>>
{
    public bool PasswordPinIsSet { get; set; }
    public string CurrentPassword { get; set; }
    public string CurrentPasswordPin { get; set; }
    public string PasswordPin { get; set; }
    public string ConfirmPasswordPin { get; set; }
}
