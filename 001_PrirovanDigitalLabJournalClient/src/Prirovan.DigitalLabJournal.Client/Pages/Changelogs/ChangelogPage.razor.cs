/*
 * Renders the changelog page by building its Blazor render tree by hand instead of from Razor
 * markup. OnInitializedAsync fetches every version from the changelogs manager using the
 * component's cancellation token and stores the result in one list field. BuildRenderTree reads
 * only that field. It always draws a title, then a loading text, an empty-state text, or one
 * expansion panel per version. Inside each panel, changes are grouped under a heading per change
 * type and listed with a shared SVG icon.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Localization;
using MudBlazor;
using Prirovan.DigitalLabJournal.Client.Components;
using Prirovan.DigitalLabJournal.Client.Contracts.Managers;
using Prirovan.DigitalLabJournal.Client.Contracts.Services;
using Prirovan.DigitalLabJournal.Client.Helpers;
using Prirovan.DigitalLabJournal.Client.Infrastructure.Changelogs;
using Prirovan.DigitalLabJournal.Client.Services;
using Prirovan.DigitalLabJournal.Application.Changelogs;
using static MudBlazor.CategoryTypes;

namespace Prirovan.DigitalLabJournal.Client.Pages.Changelogs;
[Route("/changelog")]
public class ChangelogPage : CancelableComponent
{
    /// <summary>
    /// Raw SVG inner markup, passed unchanged as the Icon parameter of every change list item.
    /// </summary>
    private const string ChangeIcon = "<g><rect fill=\"none\" height=\"24\" width=\"24\"/></g><g><g><path d=\"M11,8v5l4.25,2.52l0.77-1.28l-3.52-2.09V8H11z M21,10V3l-2.64,2.64C16.74,4.01,14.49,3,12,3c-4.97,0-9,4.03-9,9 s4.03,9,9,9s9-4.03,9-9h-2c0,3.86-3.14,7-7,7s-7-3.14-7-7s3.14-7,7-7c1.93,0,3.68,0.79,4.95,2.05L14,10H21z\"/></g></g>";

    [Inject]
    private IStringLocalizer<ChangelogPage> _localizer { get; set; } = null!;

    [Inject]
    private ChangelogsManager _changelogsManager { get; set; } = null!;

    [Inject]
    private NavigationHistory _navigationHistory { get; set; } = null!;

    [Inject]
    private NavigationManager _navigationManager { get; set; } = null!;

    [Inject]
    private ISnackbar _snackbar { get; set; } = null!;

    [Inject]
    private IDialogService _dialogService { get; set; } = null!;

    [Inject]
    private IBreadcrumbService _breadcrumbService { get; set; } = null!;

    [Inject]
    private ClientNavigationUrls _clientUrls { get; set; } = null!;

    [Inject]
    private IAppStateManager _appStateManager { get; set; } = null!;

    /// <summary>
    /// Starts as an empty list and is replaced wholesale by the manager's result once loading
    /// finishes.
    /// </summary>
    private List<ChangelogResponse> _changelogEntries = new();

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Sequence numbers are fixed literals tied to source position, not counters, because
        // Blazor's diffing matches frames by them. Inside loops the same numbers repeat on
        // purpose, so new frames need new unique literals rather than computed values.
        builder.OpenComponent<MudPaper>(0);
        builder.AddComponentParameter(1, "Class", "pa-4");
        builder.AddComponentParameter(2, "Elevation", 4);
        builder.AddAttribute(3, "ChildContent", (RenderFragment)(paperBuilder =>
        {
            paperBuilder.OpenComponent<MudText>(4);
            paperBuilder.AddComponentParameter(5, "Typo", Typo.h4);
            paperBuilder.AddAttribute(6, "ChildContent", (RenderFragment)(titleBuilder =>
            {
                titleBuilder.AddContent(7, _localizer["Changelog"].Value);
            }));
            paperBuilder.CloseComponent();

            // Each state branch returns early, so the title plus exactly one of the loading text,
            // the empty-state text or the panel list is rendered.
            if (_changelogEntries == null)
            {
                paperBuilder.OpenComponent<MudText>(8);
                paperBuilder.AddComponentParameter(9, "Typo", Typo.body1);
                paperBuilder.AddAttribute(10, "ChildContent", (RenderFragment)(textBuilder =>
                {
                    textBuilder.AddContent(11, _localizer["Loading..."].Value);
                }));
                paperBuilder.CloseComponent();
                return;
            }

            if (_changelogEntries.Count == 0)
            {
                paperBuilder.OpenComponent<MudText>(12);
                paperBuilder.AddComponentParameter(13, "Typo", Typo.body1);
                paperBuilder.AddAttribute(14, "ChildContent", (RenderFragment)(textBuilder =>
                {
                    textBuilder.AddContent(15, _localizer["No changelog entries found."].Value);
                }));
                paperBuilder.CloseComponent();
                return;
            }

            paperBuilder.OpenComponent<MudExpansionPanels>(16);
            paperBuilder.AddAttribute(17, "ChildContent", (RenderFragment)(panelsBuilder =>
            {
                // Panels are emitted in list order, with no key set, so the diff matches them by
                // position.
                foreach (var entry in _changelogEntries)
                {
                    panelsBuilder.OpenComponent<MudExpansionPanel>(18);
                    // The panel header comes from GetVersionDisplay, e.g. "Unreleased" or "Version
                    // 1.2.0 - " followed by a date.
                    panelsBuilder.AddComponentParameter(19, "Text", GetVersionDisplay(entry));
                    panelsBuilder.AddComponentParameter(20, "Class", "my-4 fw-bold");
                    panelsBuilder.AddAttribute(21, "ChildContent", (RenderFragment)(panelBuilder =>
                    {
                        panelBuilder.OpenComponent<MudGrid>(22);
                        panelBuilder.AddAttribute(23, "ChildContent", (RenderFragment)(gridBuilder =>
                        {
                            // Changes acts as a dictionary from change type to its list of change
                            // texts, read through Keys and the indexer. Each type gets a
                            // full-width grid item (xs 12) with its heading and list, in the
                            // dictionary's enumeration order.
                            foreach (var changeType in entry.Changes.Keys)
                            {
                                gridBuilder.OpenComponent<MudItem>(24);
                                gridBuilder.AddComponentParameter(25, "xs", 12);
                                gridBuilder.AddAttribute(26, "ChildContent", (RenderFragment)(itemBuilder =>
                                {
                                    itemBuilder.OpenComponent<MudText>(27);
                                    itemBuilder.AddComponentParameter(28, "Typo", Typo.h6);
                                    itemBuilder.AddComponentParameter(29, "Class", "fw-bold");
                                    itemBuilder.AddAttribute(30, "ChildContent", (RenderFragment)(typeBuilder =>
                                    {
                                        // The lookup key is the literal "{0}", with changeType
                                        // supplied as its format argument.
                                        typeBuilder.AddContent(31, _localizer["{0}", changeType].Value);
                                    }));
                                    itemBuilder.CloseComponent();
                                    // Adds literal whitespace between the heading and the list, as
                                    // Razor-compiled markup would.
                                    itemBuilder.AddMarkupContent(32, "\r\n                                ");
                                    itemBuilder.OpenComponent<MudList<string>>(33);
                                    itemBuilder.AddAttribute(34, "ChildContent", (RenderFragment)(listBuilder =>
                                    {
                                        // Each change text is itself the localization key, so an
                                        // entry without a resource is displayed as the raw text.
                                        foreach (var change in entry.Changes[changeType])
                                        {
                                            listBuilder.OpenComponent<MudListItem<string>>(35);
                                            listBuilder.AddComponentParameter(36, "Icon", ChangeIcon);
                                            listBuilder.AddAttribute(37, "ChildContent", (RenderFragment)(changeBuilder =>
                                            {
                                                changeBuilder.AddContent(38, _localizer[change].Value);
                                            }));
                                            listBuilder.CloseComponent();
                                        }
                                    }));
                                    itemBuilder.CloseComponent();
                                }));
                                gridBuilder.CloseComponent();
                            }
                        }));
                        panelBuilder.CloseComponent();
                    }));
                    panelsBuilder.CloseComponent();
                }
            }));
            paperBuilder.CloseComponent();
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// CancellationToken comes from the CancelableComponent base. Blazor re-renders after this task
    /// completes, which swaps the displayed state to the fetched list.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        _changelogEntries = await _changelogsManager.GetAllVersions(CancellationToken);
    }

    /// <summary>
    /// Only the exact, case-sensitive string "Unreleased" is shown as-is. Any other version becomes
    /// "Version " plus the version, " - " and the release date's DateTime part in the current
    /// culture's short date format. If ReleaseDate is null, the null-conditional yields null and
    /// concatenation leaves the text ending in " - ", e.g. "Version 1.2.0 - ".
    /// </summary>
    private string GetVersionDisplay(ChangelogResponse entry)
    {
        return entry.Version == "Unreleased" ? "Unreleased" : "Version " + entry.Version + " - " + entry.ReleaseDate?.DateTime.ToShortDateString();
    }
}
