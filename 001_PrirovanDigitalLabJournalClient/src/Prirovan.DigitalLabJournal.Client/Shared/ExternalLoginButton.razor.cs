/*
 * Builds the API address that starts sign-in through one external provider, passing the app's
 * domain as the return address.
 */
using Prirovan.DigitalLabJournal.Client.Contracts.Providers;
using Prirovan.DigitalLabJournal.Client.Models.Identity;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Localization;

namespace Prirovan.DigitalLabJournal.Client.Shared;

public partial class ExternalLoginButton
{
    [Inject] private IUrlProvider UrlProvider { get; set; }
    [Inject] NavigationManager NavigationManager { get; set; }
    [Parameter] public ExternalLoginProvider LoginProvider { get; set; }

    private string GetExternalLoginUrl()
    {
        var domainName = UrlProvider.Domain;
        // The provider's enum name, lowercased, becomes part of the route; a value named Google
        // gives "google-account-login".
        string loginProviderForIdentity = LoginProvider.ToString().ToLower();
        // ApiUrl is joined straight to "account/", so it must end with a slash for the path to be
        // well formed.
        return $"{UrlProvider.ApiUrl}account/ExternalLogins/{loginProviderForIdentity}-account-login?returnurl={domainName}";
    }

    [Inject] IStringLocalizer<ExternalLoginButton> _localizer { get; set; }
}
