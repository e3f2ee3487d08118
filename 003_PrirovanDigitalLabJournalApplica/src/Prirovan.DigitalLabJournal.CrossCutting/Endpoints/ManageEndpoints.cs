/*
 * Supplies fixed relative routes for the signed-in user's own account: profile, avatar,
 * authenticator, two-factor state, recovery codes, and email and password changes. Reads and
 * updates of the profile and of the avatar each share one path, so only the HTTP method tells them
 * apart.
 */
namespace Prirovan.DigitalLabJournal.CrossCutting.Endpoints;

public sealed class ManageEndpoints
{
    public string GetUser() => "account/manage/profile";
    public string UpdateUserProfile() => "account/manage/profile";
    public string GetUserAvatar() => "account/manage/avatar";
    public string UpdateUserAvatar() => "account/manage/avatar";
    public string LoadSharedKeyAndQrCodeUri() => "account/manage/authenticator";
    public string EnableAuthenticator() => "account/manage/authenticator/enable";
    public string ResetAuthenticator() => "account/manage/authenticator/reset";
    public string CheckUser2FaState() => "account/manage/2fa";
    public string GenerateRecoveryCodes() => "account/manage/recovery-codes";
    public string ChangeEmail() => "account/manage/email";
    public string ConfirmEmailChange() => "account/manage/email/confirm";
    public string ChangePassword() => "account/manage/password";
    public string ChangePasswordPin() => "account/manage/password-pin";
    public string ChangePasswordPattern() => "account/manage/password-pattern";
}
