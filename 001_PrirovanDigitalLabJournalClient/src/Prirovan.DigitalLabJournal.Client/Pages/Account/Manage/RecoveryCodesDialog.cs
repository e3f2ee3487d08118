/*
 * Shows a MudBlazor dialog that lists account recovery codes between an info alert and a warning
 * alert, with one button that closes it. Callers open it through the static Create overloads,
 * which put the code array into typed dialog parameters and pass them to the dialog service. The
 * framework then sets RecoveryCodes and the cascaded dialog instance before rendering. On
 * initialization the component asks the manage client for the current user. If that call fails, it
 * turns a null RecoveryCodes into an empty array and shows the API errors in a snackbar. Warning
 * CS8618 is turned off because the injected and parameter properties are assigned by the framework
 * after construction, not in a constructor.
 */
#pragma warning disable CS8618
using System;
using System.Linq.Expressions;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using MudBlazor;
using MudBlazor.Utilities;
using Prirovan.DigitalLabJournal.Client.Contracts.Consumers;
using Prirovan.DigitalLabJournal.Client.Contracts.Managers;
using Prirovan.DigitalLabJournal.Client.Contracts.Services;
using Prirovan.DigitalLabJournal.Client.Extensions;
using Prirovan.DigitalLabJournal.Client.Helpers;
using Prirovan.DigitalLabJournal.Client.Providers;
using Prirovan.DigitalLabJournal.Client.Services;

namespace Prirovan.DigitalLabJournal.Client.Pages.Account.Manage;

public class RecoveryCodesDialog : ComponentBase
{
    #region DEPENDENCY INJECTIONS

    /// <summary>
    /// Used only by OnInitializedAsync for the GetUser call, whose success status decides whether
    /// errors are reported.
    /// </summary>
    [Inject]
    private IManageClient _manageClient { get; set; }

    /// <summary>
    /// Turns the ApiErrorResponse of a failed call into snackbar messages.
    /// </summary>
    [Inject]
    private SnackbarApiExceptionProvider _snackbarApiExceptionProvider { get; set; }

    #endregion

    #region PRIVATE/INTERNAL PROPERTIES

    #region

    [Inject]
    private IStringLocalizer<RecoveryCodesDialog> _localizer { get; set; }

    [Inject]
    private NavigationHistory _navigationHistory { get; set; }

    [Inject]
    private NavigationManager _navigationManager { get; set; }

    [Inject]
    private ISnackbar _snackbar { get; set; }

    [Inject]
    private IDialogService _dialogService { get; set; }

    [Inject]
    private IBreadcrumbService _breadcrumbService { get; set; }

    [Inject]
    private ClientNavigationUrls _clientUrls { get; set; }

    [Inject]
    private IAppStateManager _appStateManager { get; set; }

    #endregion

    /// <summary>
    /// Supplied by MudBlazor when this component is shown through the dialog service, which is how
    /// Create opens it; Close depends on it.
    /// </summary>
    [CascadingParameter]
    MudDialogInstance _mudDialog { get; set; }

    /// <summary>
    /// Filled from the parameters built in GetDialogParameter and read two at a time by the list
    /// loop in BuildRenderTree; it stays null if no value was passed and GetUser succeeded.
    /// </summary>
    [Parameter]
    public string[] RecoveryCodes { get; set; }

    #endregion

    /// <summary>
    /// Sequence numbers are fixed literals so Blazor's diff can match frames between renders. The
    /// items from every pass of the loop share the numbers 25 to 32.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        // The three RenderFragment attributes fill MudDialog's named slots TitleContent,
        // DialogContent and DialogActions.
        __builder.OpenComponent(0, typeof(MudDialog));
        __builder.AddAttribute(1, "TitleContent", (RenderFragment)(__builder2 =>
        {
            __builder2.OpenComponent<MudText>(2);
            __builder2.AddComponentParameter(3, "Typo", Typo.h6);
            __builder2.AddAttribute(4, "ChildContent", (RenderFragment)(__builder3 =>
            {
                __builder3.OpenComponent<MudIcon>(5);
                // Icon is given inline SVG markup, not an icon name.
                __builder3.AddComponentParameter(6, "Icon",
                    "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M12 10c-1.1 0-2 .9-2 2s.9 2 2 2 2-.9 2-2-.9-2-2-2zm7-7H5c-1.11 0-2 .9-2 2v14c0 1.1.89 2 2 2h14c1.11 0 2-.9 2-2V5c0-1.1-.89-2-2-2zm-1.75 9c0 .23-.02.46-.05.68l1.48 1.16c.13.11.17.3.08.45l-1.4 2.42c-.09.15-.27.21-.43.15l-1.74-.7c-.36.28-.76.51-1.18.69l-.26 1.85c-.03.17-.18.3-.35.3h-2.8c-.17 0-.32-.13-.35-.29l-.26-1.85c-.43-.18-.82-.41-1.18-.69l-1.74.7c-.16.06-.34 0-.43-.15l-1.4-2.42c-.09-.15-.05-.34.08-.45l1.48-1.16c-.03-.23-.05-.46-.05-.69 0-.23.02-.46.05-.68l-1.48-1.16c-.13-.11-.17-.3-.08-.45l1.4-2.42c.09-.15.27-.21.43-.15l1.74.7c.36-.28.76-.51 1.18-.69l.26-1.85c.03-.17.18-.3.35-.3h2.8c.17 0 .32.13.35.29l.26 1.85c.43.18.82.41 1.18.69l1.74-.7c.16-.06.34 0 .43.15l1.4 2.42c.09.15.05.34-.08.45l-1.48 1.16c.03.23.05.46.05.69z\"/>");
                __builder3.AddComponentParameter(7, "Class", "mr-3 mb-n1");
                __builder3.CloseComponent();
                // This whitespace markup separates the icon from the localized title text.
                __builder3.AddMarkupContent(8, "\r\n            ");
                // The key string is also the fallback text when the localizer has no entry for it.
                __builder3.AddContent(9, _localizer["Recovery Codes"]);
            }));
            __builder2.CloseComponent();
        }));
        __builder.AddAttribute(10, "DialogContent", (RenderFragment)(__builder2 =>
        {
            __builder2.OpenComponent<MudContainer>(11);
            __builder2.AddAttribute(12, "ChildContent", (RenderFragment)(__builder3 =>
            {
                __builder3.OpenComponent<MudAlert>(13);
                __builder3.AddComponentParameter(14, "Severity", Severity.Info);
                __builder3.AddComponentParameter(15, "NoIcon", true);
                __builder3.AddAttribute(16, "ChildContent", (RenderFragment)(__builder4 =>
                {
                    __builder4.AddContent(17, _localizer["Put these codes in a safe place."]);
                }));
                __builder3.CloseComponent();
                __builder3.AddMarkupContent(18, "\r\n            ");
                __builder3.OpenComponent<MudPaper>(19);
                __builder3.AddComponentParameter(20, "Width", "100%");
                __builder3.AddAttribute(21, "ChildContent", (RenderFragment)(__builder4 =>
                {
                    // ReadOnly is set to false, so the list items can be interacted with.
                    __builder4.OpenComponent<MudList<string>>(22);
                    __builder4.AddComponentParameter(23, "ReadOnly", false);
                    __builder4.AddAttribute(24, "ChildContent", (RenderFragment)(__builder5 =>
                    {
                        // Blazor renders once as soon as OnInitializedAsync first awaits, before
                        // the GetUser call returns, so RecoveryCodes can still be null here. The
                        // guard then leaves the list empty.
                        if (RecoveryCodes != null)
                        {
                            // Each pass emits two list items, the codes at i and i + 1, and puts a
                            // <br> after each. With six codes, i takes 0, 2 and 4, and all six
                            // codes appear in order.
                            for (var i = 0; i < RecoveryCodes.Length; i += 2)
                            {
                                __builder5.OpenComponent<MudListItem<string>>(25);
                                __builder5.AddComponentParameter(26, "Text", RecoveryCodes[i]);
                                __builder5.AddComponentParameter(27, "Icon",
                                    "<g><rect fill=\"none\" height=\"24\" width=\"24\"/></g><g><path d=\"M21,10h-8.35C11.83,7.67,9.61,6,7,6c-3.31,0-6,2.69-6,6s2.69,6,6,6c2.61,0,4.83-1.67,5.65-4H13l2,2l2-2l2,2l4-4.04L21,10z M7,15c-1.65,0-3-1.35-3-3c0-1.65,1.35-3,3-3s3,1.35,3,3C10,13.65,8.65,15,7,15z\"/></g>");
                                __builder5.CloseComponent();
                                __builder5.AddMarkupContent(28, "\r\n                            <br>\r\n                            ");
                                __builder5.OpenComponent<MudListItem<string>>(29);
                                __builder5.AddComponentParameter(30, "Text", RecoveryCodes[i + 1]);
                                __builder5.AddComponentParameter(31, "Icon",
                                    "<g><rect fill=\"none\" height=\"24\" width=\"24\"/></g><g><path d=\"M21,10h-8.35C11.83,7.67,9.61,6,7,6c-3.31,0-6,2.69-6,6s2.69,6,6,6c2.61,0,4.83-1.67,5.65-4H13l2,2l2-2l2,2l4-4.04L21,10z M7,15c-1.65,0-3-1.35-3-3c0-1.65,1.35-3,3-3s3,1.35,3,3C10,13.65,8.65,15,7,15z\"/></g>");
                                __builder5.CloseComponent();
                                __builder5.AddMarkupContent(32, "\r\n                            <br>");
                            }
                        }
                    }));
                    __builder4.CloseComponent();
                }));
                __builder3.CloseComponent();
                __builder3.AddMarkupContent(33, "\r\n            ");
                __builder3.OpenComponent<MudAlert>(34);
                __builder3.AddComponentParameter(35, "Severity", Severity.Warning);
                __builder3.AddComponentParameter(36, "NoIcon", true);
                __builder3.AddAttribute(37, "ChildContent", (RenderFragment)(__builder4 =>
                {
                    // The warning goes below the list, so the codes sit between the two alerts.
                    __builder4.AddContent(38, _localizer["If you lose your device and don't have the recovery codes you will lose access to your account"]);
                }));
                __builder3.CloseComponent();
            }));
            __builder2.CloseComponent();
        }));
        __builder.AddAttribute(39, "DialogActions", (RenderFragment)(__builder2 =>
        {
            __builder2.OpenComponent<MudButton>(40);
            // ButtonType.Submit only sets the button type. Closing happens through the OnClick
            // callback.
            __builder2.AddComponentParameter(41, "ButtonType", ButtonType.Submit);
            // EventCallback.Factory.Create with this as receiver makes the component re-render
            // after Close runs.
            __builder2.AddComponentParameter(42, "OnClick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<MouseEventArgs>(this, Close));
            __builder2.AddComponentParameter(43, "Style", "float:right");
            __builder2.AddComponentParameter(44, "Variant", Variant.Filled);
            __builder2.AddComponentParameter(45, "Color", Color.Error);
            __builder2.AddAttribute(46, "ChildContent", (RenderFragment)(__builder3 =>
            {
                __builder3.OpenComponent<MudText>(47);
                __builder3.AddAttribute(48, "ChildContent", (RenderFragment)(__builder4 =>
                {
                    __builder4.AddContent(49, _localizer["Got it!"]);
                }));
                __builder3.CloseComponent();
            }));
            __builder2.CloseComponent();
        }));
        __builder.CloseComponent();
    }

    protected override async Task OnInitializedAsync()
    {
        // The response body is not read. Only IsSuccessStatusCode decides whether the failure
        // branch runs.
        var response = await _manageClient.GetUser();
        if (!response.IsSuccessStatusCode)
        {
            // ??= keeps codes that were passed as a parameter and replaces only a null, so later
            // renders show an empty list instead of skipping the guard.
            RecoveryCodes ??= Array.Empty<string>();
            _snackbarApiExceptionProvider.ShowErrors(response.ApiErrorResponse);
        }
    }


    /// <summary>
    /// Show a dialog to display recovery codes with the custom dialog options set
    /// </summary>
    /// <param name="dialogService">Instance of MudBlazor DialogService</param>
    /// <param name="recoveryCodes">List of recovery codes</param>
    public static async Task Create(IDialogService dialogService, string[] recoveryCodes)
    {
        // The options come from the GetDefaultDialogOption extension on the service. The
        // three-argument overload then builds the parameters and shows the dialog.
        var options = dialogService.GetDefaultDialogOption();
        await Create(dialogService, recoveryCodes, options);
    }


    /// <summary>
    /// Show a dialog to display recovery codes with custom dialog options
    /// </summary>
    /// <param name="dialogService">Instance of MudBlazor DialogService</param>
    /// <param name="recoveryCodes">List of recovery codes</param>
    /// <param name="options">Dialog options use to display this dialog</param>
    public static async Task Create(IDialogService dialogService, string[] recoveryCodes, DialogOptions options)
    {
        var parameters = GetDialogParameter(recoveryCodes);
        // The title is empty because the heading is drawn by the TitleContent slot. Awaiting
        // ShowAsync waits for the dialog to be shown, not for the user to close it.
        await dialogService.ShowAsync<RecoveryCodesDialog>(string.Empty, parameters, options);
    }

    /// <summary>
    /// Get Dialog Parameters
    /// </summary>
    private static DialogParameters<RecoveryCodesDialog> GetDialogParameter(string[] recoveryCodes)
    {
        var parameters = new DialogParameters<RecoveryCodesDialog>();
        // The lambda x => x.RecoveryCodes names the target property through an expression, so the
        // parameter key follows the property name. The array itself is passed along unchanged.
        parameters.Add(x => x.RecoveryCodes, recoveryCodes);
        return parameters;
    }

    private void Close()
    {
        // Closes the dialog with no result through the cascaded instance. It is called only from
        // the button's OnClick callback.
        _mudDialog.Close();
    }
}
