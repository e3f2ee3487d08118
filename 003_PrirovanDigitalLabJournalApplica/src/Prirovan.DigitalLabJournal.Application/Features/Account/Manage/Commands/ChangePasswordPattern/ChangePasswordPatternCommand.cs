/*
 * Carries a request to replace the signed-in user's pattern, with the current password or current
 * pattern as proof, plus the new pattern and its confirmation.
 */
using MediatR;
using Prirovan.DigitalLabJournal.Application.Common.Models;

namespace Prirovan.DigitalLabJournal.Application.Features.Account.Manage.Commands.ChangePasswordPattern;
public sealed record ChangePasswordPatternCommand : IRequest<Result<ChangePasswordPatternResponse>>
{
    public bool PasswordPatternIsSet { get; set; }
    public string CurrentPassword { get; set; }
    public string CurrentPasswordPattern { get; set; }
    public string PasswordPattern { get; set; }
    public string ConfirmPasswordPattern { get; set; }
}
