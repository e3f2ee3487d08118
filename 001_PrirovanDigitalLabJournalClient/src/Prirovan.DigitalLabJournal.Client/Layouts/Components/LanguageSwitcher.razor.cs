/*
 * Offers a menu of the supported UI cultures and hands the chosen one to CultureManager.
 * OnInitializedAsync fills the culture list, reads the viewport breakpoint once and derives the
 * menu label from the current UI culture. Clicking an item calls SetCultureInfo, which ignores a
 * click on the already active culture. Otherwise it updates the label and then awaits the culture
 * change with the CancellationToken inherited from CancelableComponent. Because the breakpoint is
 * captured only at initialization, resizing the window later does not switch between the long and
 * short label.
 */
using Blazored.LocalStorage;
using Microsoft.AspNetCore.Components;
using MudBlazor;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading.Tasks;
using Prirovan.DigitalLabJournal.Client.Components;
using Prirovan.DigitalLabJournal.Client.Helpers;
using Prirovan.DigitalLabJournal.CrossCutting.Constants;
using LocalizationConstants = Prirovan.DigitalLabJournal.CrossCutting.Constants.LocalizationConstants;

namespace Prirovan.DigitalLabJournal.Client.Layouts.Components;

public class LanguageSwitcher : CancelableComponent
{
    /// <summary>
    /// Assigned once in OnInitializedAsync and afterwards only read by SetMenuLabel.
    /// </summary>
    private MudBlazor.Breakpoint _breakpoint;
    [Inject] private CultureManager _cultureManager { get; set; } = default!;
    [Inject] private IBrowserViewportService _browserViewportService { get; set; } = default!;
    [Inject] private ILocalStorageService _localStorage { get; set; } = default!;
    [Inject] private Prirovan.DigitalLabJournal.Client.Services.NavigationHistory _navigationHistory { get; set; } = default!;
    [Inject] private NavigationManager _navigationManager { get; set; } = default!;
    [Inject] private ISnackbar _snackbar { get; set; } = default!;
    [Inject] private IDialogService _dialogService { get; set; } = default!;
    [Inject] private Prirovan.DigitalLabJournal.Client.Contracts.Services.IBreadcrumbService _breadcrumbService { get; set; } = default!;
    [Inject] private ClientNavigationUrls _clientUrls { get; set; } = default!;
    [Inject] private Prirovan.DigitalLabJournal.Client.Contracts.Managers.IAppStateManager _appStateManager { get; set; } = default!;


    private List<CultureInfo> _cultures = [];
    private string _menuLabel = string.Empty;
    /// <summary>
    /// Null until OnInitializedAsync assigns it. SetCultureInfo dereferences it and relies on
    /// initialization having run first.
    /// </summary>
    private CultureInfo? _selectedCulture;

    protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
    {
        __builder.OpenComponent<MudMenu>(0);
        __builder.AddComponentParameter(1, "StartIcon", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>("<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M12.87 15.07l-2.54-2.51.03-.03c1.74-1.94 2.98-4.17 3.71-6.53H17V4h-7V2H8v2H1v1.99h11.17C11.5 7.92 10.44 9.75 9 11.35 8.07 10.32 7.3 9.19 6.69 8h-2c.73 1.63 1.73 3.17 2.98 4.56l-5.09 5.02L4 19l5-5 3.11 3.11.76-2.04zM18.5 10h-2L12 22h2l1.12-3h4.75L21 22h2l-4.5-12zm-2.62 7l1.62-4.33L19.12 17h-3.24z\"/>"));
        __builder.AddComponentParameter(2, "Label", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>(_menuLabel));
        __builder.AddComponentParameter(3, "EndIcon", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>("<path d=\"M0 0h24v24H0V0z\" fill=\"none\"/><path d=\"M7.41 8.59 12 13.17l4.59-4.58L18 10l-6 6-6-6 1.41-1.41z\"/>"));
        __builder.AddComponentParameter(4, "MaxHeight", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::System.Nullable<global::System.Int32>>(500));
        __builder.AddComponentParameter(5, "FullWidth", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<bool>(true));
        __builder.AddComponentParameter(6, "IconColor", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::MudBlazor.Color>(Color.Inherit));
        __builder.AddComponentParameter(7, "Color", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::MudBlazor.Color>(Color.Inherit));
        __builder.AddComponentParameter(8, "Variant", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<MudBlazor.Variant>(global::MudBlazor.Variant.Outlined));
        __builder.AddAttribute(9, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder2) =>
        {
            // foreach declares a fresh culture variable per iteration, so each item's OnClick
            // lambda selects its own culture rather than the last one in the list.
            foreach (var culture in _cultures)
            {
                __builder2.OpenComponent<MudMenuItem>(10);
                // Creating the callback with this component as receiver makes Blazor re-render the
                // component after SetCultureInfo completes, which is how the new label appears.
                __builder2.AddComponentParameter(11, "OnClick", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Microsoft.AspNetCore.Components.EventCallback<Microsoft.AspNetCore.Components.Web.MouseEventArgs>>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, () => SetCultureInfo(culture))));
                __builder2.AddAttribute(12, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder3) =>
                {
                    __builder3.AddContent(13, culture.DisplayName);
                }
                ));
                __builder2.CloseComponent();
            }
        }
        ));
        __builder.CloseComponent();
    }


    protected override async Task OnInitializedAsync()
    {
        await base.OnInitializedAsync();

        // The list is filled before the first await. The first render, which happens while the
        // breakpoint lookup is pending, therefore already lists every culture but shows an empty
        // label. A name that is not a valid culture makes the CultureInfo constructor throw here.
        foreach (string culture in LocalizationConstants.SupportedUICultures)
        {
            _cultures.Add(new CultureInfo(culture));
        }

        _breakpoint = await _browserViewportService.GetCurrentBreakpointAsync();
        _selectedCulture = CultureInfo.CurrentUICulture;
        SetMenuLabel(_selectedCulture);
    }

    private void SetMenuLabel(CultureInfo cultureInfo)
    {
        // Compares in Breakpoint enum order. At Md or wider the label is the culture's full
        // display name; below Md it is the two-letter language code, e.g. fr-FR yields fr.
        if (_breakpoint >= MudBlazor.Breakpoint.Md)
        {
            _menuLabel = cultureInfo.DisplayName;
        }
        else
        {
            _menuLabel = cultureInfo.TwoLetterISOLanguageName;
        }
    }

    private async Task SetCultureInfo(CultureInfo cultureInfo)
    {
        // Comparing by Name skips the culture manager call when the active culture is clicked
        // again.
        if (_selectedCulture!.Name.Equals(cultureInfo.Name)) return;

        _selectedCulture = cultureInfo;
        // The label is updated before the await, so it already shows the new culture even if the
        // manager call fails or is cancelled.
        SetMenuLabel(cultureInfo);

        await _cultureManager.SetCultureInfo(cultureInfo, CancellationToken);
    }
}
