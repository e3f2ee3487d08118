/*
 * Holds a forgot-password result: a code, a success message and a link-display flag.
 */
namespace Prirovan.DigitalLabJournal.Application.Features.Account.Commands.ForgotPassword;

public sealed class ForgetPasswordResponse
{
    public string Code { get; set; }
    public string SuccessMessage { get; set; }
    public bool DisplayConfirmPasswordLink { get; set; }
}
