/*
 * Wraps the access and refresh tokens issued after a successful two-factor login.
 */
using Prirovan.DigitalLabJournal.Application.Common.Models.Identity;

namespace Prirovan.DigitalLabJournal.Application.Features.Account.Commands.LoginWith2fa;

public sealed class LoginWith2FaResponse
{
    public AuthResponse AuthResponse { get; set; }
}
