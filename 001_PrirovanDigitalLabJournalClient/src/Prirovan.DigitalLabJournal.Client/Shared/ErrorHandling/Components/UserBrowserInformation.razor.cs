/*
 * Gathers browser details through the BrowserDetect component, shows them as localized table rows,
 * and hands a mapped error-feedback request to the parent through BrowserInformationChanged.
 * OnInitializedAsync stores the user's NameIdentifier claim. Once BrowserDetect reports its data,
 * BrowserInfoChanged fills the row dictionary and invokes the parent callback. Until that happens,
 * a progress spinner is shown instead of rows. The time values are computed properties, so each
 * read asks the provider for the current time again.
 */
namespace Prirovan.DigitalLabJournal.Client.Shared.ErrorHandling.Components;

using System.Security.Claims;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Localization;
using MudBlazor;
using Prirovan.DigitalLabJournal.Application.Common.Contracts.Infrastructure.DateAndTime;
using Prirovan.DigitalLabJournal.Application.ErrorFeedback;
using Prirovan.DigitalLabJournal.Client.Contracts.Managers;
using Prirovan.DigitalLabJournal.Client.Contracts.Services;
using Prirovan.DigitalLabJournal.Client.Helpers;
using Prirovan.DigitalLabJournal.Client.Infrastructure.ErrorFeedback;
using Prirovan.DigitalLabJournal.Client.Providers;
using Prirovan.DigitalLabJournal.Client.Services;
using PSC.Blazor.Components.BrowserDetect;

public class UserBrowserInformation : ComponentBase
{
    [Parameter] public EventCallback<SendAutomaticErrorFeedbackApiRequest> BrowserInformationChanged { get; set; }
    [Inject] private IDateTimeOffsetProvider _utcDateTimeProvider { get; set; } = null!;
    [Inject] private ErrorFeedbackMapper _errorFeedbackMapper { get; set; } = null!;
    [Inject] private AuthStateProvider _authStateProvider { get; set; } = null!;
    [Inject] private NavigationManager _navigationManager { get; set; } = null!;
    [Inject] private IStringLocalizer<UserBrowserInformation> _localizer { get; set; } = null!;
    [Inject] private NavigationHistory _navigationHistory { get; set; } = null!;
    [Inject] private ISnackbar _snackbar { get; set; } = null!;
    [Inject] private IDialogService _dialogService { get; set; } = null!;
    [Inject] private IBreadcrumbService _breadcrumbService { get; set; } = null!;
    [Inject] private ClientNavigationUrls _clientUrls { get; set; } = null!;
    [Inject] private IAppStateManager _appStateManager { get; set; } = null!;

    private Dictionary<string, string> _informationDictionary;
    private string _userIdentityInformation;
    /// <summary>
    /// Each access calls GetNow anew, so the table and the mapped request read the clock separately
    /// and may differ slightly. The timestamp is whole seconds since the Unix epoch, so
    /// 1970-01-01T00:01:40Z gives 100.
    /// </summary>
    private DateTimeOffset _currentLocalDateTimeOffset => _utcDateTimeProvider.GetNow().ToLocalTime();
    private DateTimeOffset _currentUTCDateTimeOffset => _utcDateTimeProvider.GetNow();
    private long _currentUTCTimeStamp => _currentUTCDateTimeOffset.ToUnixTimeSeconds();

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // BrowserDetect is rendered on every pass, including while the spinner shows, because its
        // callback is what ends the spinner.
        builder.OpenComponent<BrowserDetect>(0);
        builder.AddComponentParameter(1, "BrowserInfoChanged", EventCallback.Factory.Create<BrowserInfo>(this, BrowserInfoChanged));
        builder.CloseComponent();

        if (_informationDictionary == null)
        {
            builder.OpenComponent<MudProgressCircular>(8);
            builder.AddComponentParameter(9, "Color", Color.Info);
            builder.AddComponentParameter(10, "Indeterminate", true);
            builder.CloseComponent();
            return;
        }

        foreach (KeyValuePair<string, string> entry in _informationDictionary)
        {
            builder.OpenElement(2, "tr");

            builder.OpenElement(3, "th");
            // Keys act as resource names; when no resource exists, IStringLocalizer returns the
            // key text itself.
            builder.AddContent(4, (string)_localizer[entry.Key]);
            builder.CloseElement();

            builder.OpenElement(6, "td");
            builder.AddContent(7, entry.Value);
            builder.CloseElement();

            builder.CloseElement();
        }
    }

    private async Task BrowserInfoChanged(BrowserInfo information)
    {
        // A null report is ignored, so the spinner stays until a real report arrives.
        if (information == null)
        {
            return;
        }

        // The rows are built before the parent callback is awaited. A callback created with this
        // as receiver re-renders the component after the handler completes, which replaces the
        // spinner.
        SetupInfoTableDictionary(information);

        await BrowserInformationChanged.InvokeAsync(_errorFeedbackMapper.Map(information, _currentLocalDateTimeOffset, _currentUTCDateTimeOffset, _currentUTCTimeStamp));
    }

    private void SetupInfoTableDictionary(BrowserInfo information)
    {
        // A fresh dictionary is built on each report, so Add cannot hit a duplicate key here.
        // Values may be null, for example UserID when no NameIdentifier claim was found.
        _informationDictionary = new Dictionary<string, string>();

        _informationDictionary.Add("Browser", information.UserAgent);
        _informationDictionary.Add("ScreenResolution", information.ScreenResolution);
        _informationDictionary.Add("IP", information.IP);
        _informationDictionary.Add("DeviceType", information.DeviceType);
        _informationDictionary.Add("CPUArchitect", information.CPUArchitect);
        _informationDictionary.Add("GPURenderer", information.GPURenderer);
        _informationDictionary.Add("GPUVendor", information.GPUVendor);
        _informationDictionary.Add("OSName", information.OSName);
        _informationDictionary.Add("OSVersion", information.OSVersion);
        _informationDictionary.Add("TimeZone", information.TimeZone);
        _informationDictionary.Add("Local Time", _currentLocalDateTimeOffset.ToString());
        _informationDictionary.Add("UTC Time", _currentUTCDateTimeOffset.ToString());
        _informationDictionary.Add("Timestamp", _currentUTCTimeStamp.ToString());
        _informationDictionary.Add("Reuqested URL", _navigationManager?.Uri?.ToString());
        // Holds whatever OnInitializedAsync has stored by the time the report arrives.
        _informationDictionary.Add("UserID", _userIdentityInformation);
    }

    protected override async Task OnInitializedAsync()
    {
        await base.OnInitializedAsync();

        AuthenticationState authState = await _authStateProvider.GetAuthenticationStateAsync();

        if (authState != null)
        {
            // Takes the first NameIdentifier claim; the value stays null when no such claim
            // exists.
            Claim claim = authState.User.Claims.FirstOrDefault(c => c.Type == ClaimTypes.NameIdentifier);

            _userIdentityInformation = claim?.Value;
        }
    }
}
