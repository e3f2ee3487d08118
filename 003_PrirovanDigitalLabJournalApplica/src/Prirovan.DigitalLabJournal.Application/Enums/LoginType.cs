/*
 * Lists the credential kinds a login can use: password, PIN or pattern.
 */
namespace Prirovan.DigitalLabJournal.Application.Enums
{
    public enum LoginType
    {
        LoginByPassword,
        LoginByPin,
        LoginByPattern
    }
}
