/*
 * Second-factor login body: user name and password together with the code and a remember-machine
 * flag.
 */
namespace Prirovan.DigitalLabJournal.Client.Features.Identity.Account.Commands.LoginWith2fa;

public sealed class LoginWith2FaCommand
{
    public string UserName { get; set; }
    public string Password { get; set; }
    public string TwoFactorCode { get; set; }
    public bool RememberMachine { get; set; }
}
