/*
 * Shows a card with a table of the local time zone's name, its current UTC offset and the current
 * local time, using the same hand-built render tree layout as the culture page. OnInitialized sets
 * a five-item breadcrumb trail through the shared breadcrumb service before the first render.
 * Values come from TimeZoneInfo.Local and DateTime.Now when the tree is built. Nothing here
 * triggers a re-render, so the time shown stays fixed until the component renders again.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Localization;
using MudBlazor;
using Prirovan.DigitalLabJournal.Client.Contracts.Managers;
using Prirovan.DigitalLabJournal.Client.Contracts.Services;
using Prirovan.DigitalLabJournal.Client.Helpers;
using Prirovan.DigitalLabJournal.Client.Services;

namespace Prirovan.DigitalLabJournal.Client.Pages.AppInfo.Localization.Properties;

/// <summary>
/// Displays the current culture time zone information
/// </summary>
[Route("/appInfo/Localization/properties/cultureTimeZoneInfo")]
public class CurrentCultureTimeZoneInfo : ComponentBase
{
    #region Dependency Injections

    /// <summary>
    /// Labels are looked up by their English text; a missing entry falls back to the key itself.
    /// </summary>
    [Inject] private IStringLocalizer<CurrentCultureTimeZoneInfo> _localizer { get; set; } = null!;
    [Inject] private NavigationHistory _navigationHistory { get; set; } = null!;
    [Inject] private NavigationManager _navigationManager { get; set; } = null!;
    [Inject] private ISnackbar _snackbar { get; set; } = null!;
    [Inject] private IDialogService _dialogService { get; set; } = null!;
    [Inject] private IBreadcrumbService _breadcrumbService { get; set; } = null!;
    [Inject] private ClientNavigationUrls _clientUrls { get; set; } = null!;
    [Inject] private IAppStateManager _appStateManager { get; set; } = null!;

    #endregion Dependency Injections

    #region UI Properties

    protected override void OnInitialized()
    {
        // Only Home is a live link; the rest are disabled "#" items. The trail ends with this
        // page's title, whose key matches the card title below.
        _breadcrumbService.SetBreadcrumbItems(new List<BreadcrumbItem>
        {
            new(_localizer["Home"], href: "/", disabled: default),
            new(_localizer["Proof of Concepts"], href: "#", disabled: true),
            new(_localizer["Localization"], href: "#", disabled: true),
            new(_localizer["Properties"], href: "#", disabled: true),
            new(_localizer["Time Zone Info"], href: "#", disabled: true),
        });
    }

    #endregion UI Properties

    #region Rendering

    /// <summary>
    /// Open and Close calls nest strictly. MudCard holds a header slot with the title and a content
    /// slot with MudSimpleTable, whose fragment writes the thead and tbody rows. Sequence numbers
    /// are constant literals so diffing can match frames across renders.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudCard>(0);
        builder.AddComponentParameter(1, nameof(MudCard.Elevation), 5);
        builder.AddAttribute(2, nameof(MudCard.ChildContent), (RenderFragment)(card =>
        {
            card.OpenComponent<MudCardHeader>(3);
            card.AddAttribute(4, nameof(MudCardHeader.CardHeaderContent), (RenderFragment)(header =>
            {
                header.OpenComponent<MudText>(5);
                header.AddComponentParameter(6, nameof(MudText.Typo), Typo.h6);
                header.AddComponentParameter(7, nameof(MudText.Color), Color.Primary);
                header.AddComponentParameter(8, nameof(MudText.Class), "mb-4");
                header.AddAttribute(9, nameof(MudText.ChildContent), (RenderFragment)(title =>
                {
                    title.AddContent(10, _localizer["Time Zone Info"].Value);
                }));
                header.CloseComponent();
            }));
            card.CloseComponent();

            card.OpenComponent<MudCardContent>(12);
            card.AddAttribute(13, nameof(MudCardContent.ChildContent), (RenderFragment)(content =>
            {
                content.OpenComponent<MudSimpleTable>(14);
                content.AddComponentParameter(15, nameof(MudSimpleTable.Hover), true);
                content.AddAttribute(16, nameof(MudSimpleTable.ChildContent), (RenderFragment)(table =>
                {
                    table.OpenElement(17, "thead");
                    table.OpenElement(18, "tr");
                    table.OpenElement(19, "th");
                    table.AddContent(20, _localizer["Property"].Value);
                    table.CloseElement();
                    table.OpenElement(22, "th");
                    table.AddContent(23, _localizer["Value"].Value);
                    table.CloseElement();
                    table.CloseElement();
                    table.CloseElement();

                    table.OpenElement(25, "tbody");

                    table.OpenElement(26, "tr");
                    table.OpenElement(27, "td");
                    table.AddContent(28, _localizer["Browser Time Zone"].Value);
                    table.CloseElement();
                    table.OpenElement(30, "td");
                    // DisplayName is the zone's descriptive text; its wording depends on the
                    // platform's time zone data.
                    table.AddContent(31, TimeZoneInfo.Local.DisplayName);
                    table.CloseElement();
                    table.CloseElement();

                    table.OpenElement(33, "tr");
                    table.OpenElement(34, "td");
                    table.AddContent(35, _localizer["Time Zone OffSet"].Value);
                    table.CloseElement();
                    table.OpenElement(37, "td");
                    // The offset is taken for the current moment, so it includes any daylight
                    // saving in effect; a zone based at UTC+01:00 shows 02:00:00 in summer. The
                    // TimeSpan renders through ToString, giving forms like "-05:00:00" for zones
                    // west of UTC.
                    table.AddContent(38, TimeZoneInfo.Local.GetUtcOffset(DateTime.Now));
                    table.CloseElement();
                    table.CloseElement();

                    table.OpenElement(40, "tr");
                    table.OpenElement(41, "td");
                    table.AddContent(42, _localizer["Local Time"].Value);
                    table.CloseElement();
                    table.OpenElement(44, "td");
                    // DateTime.Now is read again here, separately from the offset row. TimeOnly
                    // keeps only the time of day and renders with the current culture's short time
                    // pattern, so 14:05:30 may show as "14:05" or "2:05 PM".
                    table.AddContent(45, TimeOnly.FromDateTime(DateTime.Now));
                    table.CloseElement();
                    table.CloseElement();

                    // Closes tbody; MudSimpleTable supplies the enclosing table element.
                    table.CloseElement();
                }));
                content.CloseComponent();
            }));
            card.CloseComponent();
        }));
        // Closes the outer MudCard opened at the top of the method.
        builder.CloseComponent();
    }

    #endregion Rendering
}
