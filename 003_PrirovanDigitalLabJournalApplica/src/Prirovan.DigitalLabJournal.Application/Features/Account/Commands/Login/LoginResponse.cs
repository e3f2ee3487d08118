/*
 * Holds a login result: whether a second factor is still required, plus the issued tokens.
 */
using Prirovan.DigitalLabJournal.Application.Common.Models.Identity;

namespace Prirovan.DigitalLabJournal.Application.Features.Account.Commands.Login;

public sealed record LoginResponse
{
    public bool RequiresTwoFactor { get; set; }
    public AuthResponse AuthResponse { get; set; }
}
