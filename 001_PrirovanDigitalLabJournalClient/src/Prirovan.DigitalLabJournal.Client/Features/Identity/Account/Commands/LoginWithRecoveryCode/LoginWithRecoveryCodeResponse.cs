/*
 * Holds one AuthResponse from the shared identity models as the result of a recovery-code login.
 */
using Prirovan.DigitalLabJournal.Application.Common.Models.Identity;

namespace Prirovan.DigitalLabJournal.Client.Features.Identity.Account.Commands.LoginWithRecoveryCode;

public sealed class LoginWithRecoveryCodeResponse
{
    public AuthResponse AuthResponse { get; set; }
}
