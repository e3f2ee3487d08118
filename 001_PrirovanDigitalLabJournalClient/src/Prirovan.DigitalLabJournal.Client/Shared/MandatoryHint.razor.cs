/*
 * Renders one paragraph that explains the required-field marker. It shows a red asterisk, a space,
 * and then the localized text for the "Mandatory" resource key. BuildRenderTree builds the tree by
 * hand, and the text comes from the injected localizer.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Localization;
using Prirovan.DigitalLabJournal.Client.Services;

namespace Prirovan.DigitalLabJournal.Client.Shared;

public class MandatoryHint : Microsoft.AspNetCore.Components.ComponentBase
{
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "p");
        builder.AddAttribute(1, "class", "mb-2");
        // The asterisk is added as raw markup rather than as content, so the span and its inline
        // style come out as HTML instead of escaped text. The palette variable ties its colour to
        // the theme's error colour.
        builder.AddMarkupContent(2, "<span style=\"color: var(--mud-palette-error) !important\">*</span> ");
        // Value gives the plain string. If no resource exists for the key, the localizer returns
        // the key name itself.
        builder.AddContent(3, _localizer["Mandatory"].Value);
        builder.CloseElement();
    }

    [Microsoft.AspNetCore.Components.Inject]
    private Microsoft.Extensions.Localization.IStringLocalizer<MandatoryHint> _localizer {  get; set; }

    [Microsoft.AspNetCore.Components.Inject]
    private NavigationHistory _navigationHistory { get; set; }

    [Microsoft.AspNetCore.Components.Inject]
    private NavigationManager _navigationManager { get; set; }

    [Microsoft.AspNetCore.Components.Inject]
    private MudBlazor.ISnackbar _snackbar {  get; set; }

    [Microsoft.AspNetCore.Components.Inject]
    private MudBlazor.IDialogService _dialogService {  get; set; }

    [Microsoft.AspNetCore.Components.Inject]
    private Prirovan.DigitalLabJournal.Client.Contracts.Services.IBreadcrumbService _breadcrumbService {  get; set; }

    [Microsoft.AspNetCore.Components.Inject]
    private Prirovan.DigitalLabJournal.Client.Helpers.ClientNavigationUrls _clientUrls {  get; set; }

    [Microsoft.AspNetCore.Components.Inject]
    private Prirovan.DigitalLabJournal.Client.Contracts.Managers.IAppStateManager _appStateManager {  get; set; }
}
