/*
 * Lists the external sign-in providers; Undefined is the default zero value.
 */
namespace Prirovan.DigitalLabJournal.Client.Models.Identity;

public enum ExternalLoginProvider
{
    Undefined,
    Microsoft
}
