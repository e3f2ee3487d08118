/*
 * Holds login input: e-mail, password and a LoginType value that selects the kind of login.
 */
using Prirovan.DigitalLabJournal.Application.Enums;

namespace Prirovan.DigitalLabJournal.Application.Features.Account.Commands.Login;

public sealed class LoginCommand
{
    public string Email { get; set; } = string.Empty;
    public string Password { get; set; } = string.Empty;
    public LoginType LoginType { get; set; }
}
