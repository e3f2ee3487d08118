/*
 * Shows a fallback card at /offline, inside BaseLayout, telling the user the service is
 * unreachable and offering a Retry button. BuildRenderTree builds the markup by hand and delegates
 * the card body to BuildCard and the button label to BuildRetryButtonContent. Pressing Retry runs
 * RetryHandler. It sets the _processing flag, which the render methods read to disable the button
 * and show a spinner, then asks the health-check service about the "DefaultClient" API. If the API
 * is healthy it returns to the query-supplied ReturnUrl, and otherwise it shows an error snackbar.
 * IsLocalUrl keeps that return target on the app's own scheme and host.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using MudBlazor;
using Prirovan.DigitalLabJournal.Client.Contracts.Managers;
using Prirovan.DigitalLabJournal.Client.Contracts.Services;
using Prirovan.DigitalLabJournal.Client.Helpers;
using Prirovan.DigitalLabJournal.Client.Infrastructure.Abstractions.Api;
using Prirovan.DigitalLabJournal.Client.Layouts;
using Prirovan.DigitalLabJournal.Client.Services;

namespace Prirovan.DigitalLabJournal.Client.Pages;

[Layout(typeof(BaseLayout))]
[Route("/offline")]
public class OfflinePage : ComponentBase
{
    #region Injected Services
    
    [Inject]
    private IStringLocalizer<OfflinePage> _localizer { get; set; } = default!;
    
    [Inject]
    private ISnackbar _snackbar { get; set; } = default!;
    
    [Inject]
    private NavigationManager _navigationManager { get; set; } = default!;

    [Inject]
    IApiHealthCheckService ApiHealthCheckService { get; set; } = default!;

    [Inject]
    private NavigationHistory _navigationHistory { get; set; } = default!;

    [Inject]
    private IDialogService _dialogService { get; set; } = default!;

    [Inject]
    private IBreadcrumbService _breadcrumbService { get; set; } = default!;

    [Inject]
    private ClientNavigationUrls _clientUrls { get; set; } = default!;

    [Inject]
    private IAppStateManager _appStateManager { get; set; } = default!;
    
    #endregion
    
    #region Component State
    
    /// <summary>
    /// Set only while RetryHandler awaits the health check. The render methods read it to disable
    /// the button and replace the idle label with a spinner.
    /// </summary>
    private bool _processing;
    
    #endregion

    /// <summary>
    /// Filled from the ReturnUrl query value. It may be null or point to any address, so
    /// RetryHandler passes it through IsLocalUrl before navigating.
    /// </summary>
    [SupplyParameterFromQuery]
    public string ReturnUrl { get; set; }

    #region Rendering

    /// <summary>
    /// Sequence numbers are fixed literals per call site so Blazor's diff can match frames across
    /// renders. The container's child content is a lambda that opens the card and hands its body to
    /// BuildCard.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudContainer>(0);
        builder.AddComponentParameter(1, "MaxWidth", MaxWidth.ExtraSmall);
        builder.AddComponentParameter(2, "Class", "mt-6");
        builder.AddAttribute(3, "ChildContent", (RenderFragment)(cardBuilder =>
        {
            cardBuilder.OpenComponent<MudCard>(4);
            cardBuilder.AddComponentParameter(5, "Class", "pa-6");
            cardBuilder.AddAttribute(6, "ChildContent", (RenderFragment)BuildCard);
            cardBuilder.CloseComponent();
        }));
        builder.CloseComponent();
    }

    private void BuildCard(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudCardContent>(7);
        builder.AddComponentParameter(8, "Class", "text-center");
        builder.AddAttribute(9, "ChildContent", (RenderFragment)(contentBuilder =>
        {
            contentBuilder.OpenComponent<MudText>(10);
            contentBuilder.AddAttribute(11, "ChildContent", (RenderFragment)(textBuilder =>
            {
                textBuilder.OpenElement(12, "b");
                textBuilder.AddContent(13, _localizer["OFFLINE"].Value);
                textBuilder.CloseElement();
            }));
            contentBuilder.CloseComponent();

            contentBuilder.OpenComponent<MudText>(15);
            contentBuilder.AddComponentParameter(16, "Typo", Typo.body2);
            contentBuilder.AddAttribute(17, "ChildContent", (RenderFragment)(textBuilder =>
            {
                textBuilder.AddContent(18, _localizer["Service is not available."].Value);
            }));
            contentBuilder.CloseComponent();
        }));
        builder.CloseComponent();

        builder.OpenComponent<MudCardActions>(20);
        builder.AddAttribute(21, "ChildContent", (RenderFragment)(actionsBuilder =>
        {
            actionsBuilder.OpenComponent<MudButton>(22);
            actionsBuilder.AddComponentParameter(23, "Variant", Variant.Filled);
            actionsBuilder.AddComponentParameter(24, "Color", Color.Default);
            // The callback is created with this page as receiver. Blazor therefore re-renders the
            // page when RetryHandler yields at its await and again when it finishes, which makes
            // each change of _processing visible.
            actionsBuilder.AddComponentParameter(25, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, RetryHandler));
            actionsBuilder.AddComponentParameter(26, "Disabled", _processing);
            actionsBuilder.AddComponentParameter(27, "FullWidth", true);
            actionsBuilder.AddAttribute(28, "ChildContent", (RenderFragment)BuildRetryButtonContent);
            actionsBuilder.CloseComponent();
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// Both branches show the localized Retry label. While a check is pending, a small
    /// indeterminate spinner comes first, and the ms-n1 and ms-2 classes space the two. The early
    /// return keeps the idle label from being added a second time.
    /// </summary>
    private void BuildRetryButtonContent(RenderTreeBuilder builder)
    {
        if (_processing)
        {
            builder.OpenComponent<MudProgressCircular>(29);
            builder.AddComponentParameter(30, "Class", "ms-n1");
            builder.AddComponentParameter(31, "Size", Size.Small);
            builder.AddComponentParameter(32, "Indeterminate", true);
            builder.CloseComponent();

            builder.OpenComponent<MudText>(34);
            builder.AddComponentParameter(35, "Class", "ms-2");
            builder.AddAttribute(36, "ChildContent", (RenderFragment)(textBuilder =>
            {
                textBuilder.AddContent(37, _localizer["Retry"].Value);
            }));
            builder.CloseComponent();
            return;
        }

        builder.OpenComponent<MudText>(38);
        builder.AddAttribute(39, "ChildContent", (RenderFragment)(textBuilder =>
        {
            textBuilder.AddContent(40, _localizer["Retry"].Value);
        }));
        builder.CloseComponent();
    }

    #endregion
    
    #region Methods
    
    /// <summary>
    /// The order matters. _processing is set before the await so that the render during the check
    /// shows the busy state, and it is cleared afterwards so that the final render enables the
    /// button again.
    /// </summary>
    private async Task RetryHandler()
    {
        _processing = true;
        // On success it navigates with forceLoad and replace both false, staying in the app and
        // adding a history entry. An empty or non-local ReturnUrl falls back to "/". On failure
        // the error snackbar closes by itself once the user navigates away.
        if (await ApiHealthCheckService.IsHealthy("DefaultClient"))
            _navigationManager.NavigateTo(string.IsNullOrEmpty(ReturnUrl) || !IsLocalUrl(ReturnUrl)
                                              ? "/"
                                              : ReturnUrl!,
                                          false,
                                          false);
        else
            _snackbar.Add(_localizer["Service is not available yet!"],
                          Severity.Error, options => options.CloseAfterNavigation = true);
        _processing = false;
    }

    /// <summary>
    /// Resolves url against NavigationManager.BaseUri and accepts it only if the scheme and the
    /// host:port match. For a base on host A, "/journal/5" resolves onto host A and passes, while
    /// an absolute URL or a protocol-relative "//hostB/x" resolves to host B and fails.
    /// </summary>
    private bool IsLocalUrl(string url)
    {
        if (string.IsNullOrEmpty(url))
            return false;
        var baseUri = new Uri(_navigationManager.BaseUri);
        // A string that cannot form a valid URI against the base makes TryCreate fail, and that
        // counts as non-local.
        if (!Uri.TryCreate(baseUri, url, out var absolute))
            return false;
        return string.Equals(absolute.Scheme, baseUri.Scheme, StringComparison.OrdinalIgnoreCase)
               && string.Equals(absolute.Authority, baseUri.Authority, StringComparison.OrdinalIgnoreCase);
    }
    #endregion
}
