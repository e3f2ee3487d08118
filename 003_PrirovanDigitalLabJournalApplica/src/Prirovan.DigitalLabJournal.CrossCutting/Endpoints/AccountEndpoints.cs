/*
 * Supplies the relative route strings for the account API, covering registration, the login
 * variants, logout, password recovery, email confirmation and token refresh. Each method returns a
 * fixed path.
 */
namespace Prirovan.DigitalLabJournal.CrossCutting.Endpoints;

public sealed class AccountEndpoints
{
    public string Register() => "account/register";
    public string RegisterExternalLogin() => "account/external-login";
    public string Login() => "account/login";
    public string Logout() => "account/logout";
    public string LoginWith2Fa() => "account/login-2fa";
    public string LoginWithRecoveryCode() => "account/login-recovery-code";
    public string ForgetPassword() => "account/forget-password";
    public string ResetPassword() => "account/reset-password";
    public string ConfirmEmail() => "account/confirm-email";
    public string ResendEmailConfirmation() => "account/resend-email-confirmation";
    public string RefreshToken() => "account/refresh-token";
}
