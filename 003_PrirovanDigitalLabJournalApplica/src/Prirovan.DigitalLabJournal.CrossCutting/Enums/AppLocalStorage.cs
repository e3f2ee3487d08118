/*
 * Lists the local-storage entries for access and refresh tokens, the password-change requirement
 * and navigation history.
 */
namespace Prirovan.DigitalLabJournal.CrossCutting.Enums;

public enum AppLocalStorage
{
    AccessToken,
    RefreshToken,
    RequiredChangePassword,
    NavigationHistory
}
