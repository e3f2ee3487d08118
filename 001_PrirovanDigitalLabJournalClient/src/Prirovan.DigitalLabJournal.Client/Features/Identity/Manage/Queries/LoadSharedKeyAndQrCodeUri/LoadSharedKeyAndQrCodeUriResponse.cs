/*
 * Holds the authenticator shared key and the authenticator URI for two-factor setup.
 */
namespace Prirovan.DigitalLabJournal.Client.Features.Identity.Manage.Queries.LoadSharedKeyAndQrCodeUri;

public sealed class LoadSharedKeyAndQrCodeUriResponse
{
    public string SharedKey { get; set; }
    public string AuthenticatorUri { get; set; }
}
