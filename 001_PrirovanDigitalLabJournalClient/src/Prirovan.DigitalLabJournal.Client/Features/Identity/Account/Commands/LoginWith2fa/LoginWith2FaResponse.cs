/*
 * Wraps the AuthResponse that the server returns from a second-factor login.
 */
using Prirovan.DigitalLabJournal.Application.Common.Models.Identity;

namespace Prirovan.DigitalLabJournal.Client.Features.Identity.Account.Commands.LoginWith2fa;

public sealed class LoginWith2FaResponse
{
    public AuthResponse AuthResponse { get; set; }
}
