/*
 * Renders the header strip shown at the top of the version designer pages: an outer paper holds
 * one row, which contains a growing title paper filled by BuildTitle and a details paper filled by
 * BuildDetails. The title side has a back button, shown only to users who satisfy the journal view
 * policy, followed by an icon and a localized heading. The details side lists the journal's name
 * and QM code and, when a version is supplied, its localized version label and optional valid-from
 * date. Rendering reads only the parameters, so the parent must set Journal and Localizer before
 * the first render.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using MudBlazor;
using Microsoft.Extensions.Configuration;
using Prirovan.DigitalLabJournal.Application.Journals;
using Prirovan.DigitalLabJournal.Application.JournalVersions;
using Prirovan.DigitalLabJournal.Client.Contracts.Managers;
using Prirovan.DigitalLabJournal.Client.Contracts.Services;
using Prirovan.DigitalLabJournal.Client.Helpers;
using Prirovan.DigitalLabJournal.Client.Layouts;
using Prirovan.DigitalLabJournal.Client.Services;

namespace Prirovan.DigitalLabJournal.Client.Pages.JournalPages.Journaldesigner.Components;

/// <summary>
/// Shared header component for version designer pages.
/// Renders back navigation, an icon-prefixed title and the journal's details.
/// </summary>
public class VersionDesignerHeader : ComponentBase
{
    [Inject] NavigationHistory _navigationHistory { get; set; } = null!;
    [Inject] NavigationManager _navigationManager { get; set; } = null!;
    [Inject] ISnackbar _snackbar { get; set; } = null!;
    [Inject] IDialogService _dialogService { get; set; } = null!;
    [Inject] IBreadcrumbService _breadcrumbService { get; set; } = null!;
    [Inject] ClientNavigationUrls _clientUrls { get; set; } = null!;
    [Inject] IAppStateManager _appStateManager { get; set; } = null!;

    /// <summary>
    /// Used both as a lookup for HeaderTitle and as a formatter for the version and valid-from
    /// templates; it has no default, so leaving it unset fails on the first render.
    /// </summary>
    [Parameter]
    public IStringLocalizer Localizer { get; set; } = null!;

    /// <summary>
    /// BuildDetails reads Name and QMCode with no null check, so this must always be supplied.
    /// </summary>
    [Parameter]
    public JournalResponse Journal { get; set; } = null!;

    /// <summary>
    /// Leaving this null hides both the version line and the valid-from line.
    /// </summary>
    [Parameter]
    public JournalVersionResponse? JournalVersion { get; set; } = null!;

    /// <summary>
    /// Treated as a localizer key rather than display text: the heading shows
    /// Localizer[HeaderTitle], so a caller passes a resource key here.
    /// </summary>
    [Parameter]
    public string HeaderTitle { get; set; } = "Add Version";

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Sequence numbers are fixed constants that let the renderer match frames between renders.
        // They continue into the helper methods (11–30 in BuildTitle, 35–51 in BuildDetails) so
        // that no number repeats.
        builder.OpenComponent<MudPaper>(0);
        builder.AddComponentParameter(1, "Class", "d-flex flex-grow-1 flex-column gap-4 pa-4 mb-4");
        builder.AddAttribute(2, "ChildContent", (RenderFragment)(outer =>
        {
            outer.OpenComponent<MudPaper>(3);
            outer.AddComponentParameter(4, "Elevation", 0);
            outer.AddComponentParameter(5, "Class", "d-flex flex-grow-1 align-center");
            outer.AddAttribute(6, "ChildContent", (RenderFragment)(row =>
            {
                row.OpenComponent<MudPaper>(7);
                row.AddComponentParameter(8, "Elevation", 0);
                row.AddComponentParameter(9, "Class", "d-flex flex-grow-1 align-center");
                // This paper has flex-grow-1 inside a d-flex row, so it takes the spare width and
                // pushes the details paper to the row's end.
                row.AddAttribute(10, "ChildContent", (RenderFragment)BuildTitle);
                row.CloseComponent();
                row.AddMarkupContent(31, "\r\n        ");
                row.OpenComponent<MudPaper>(32);
                row.AddComponentParameter(33, "Elevation", 0);
                row.AddAttribute(34, "ChildContent", (RenderFragment)BuildDetails);
                row.CloseComponent();
            }));
            outer.CloseComponent();
        }));
        builder.CloseComponent();
    }

    private void BuildTitle(RenderTreeBuilder title)
    {
        title.OpenComponent<AuthorizeView>(11);
        title.AddComponentParameter(12, "Policy", "Permissions.Journals.View");
        // The AuthenticationState argument is ignored; the fragment only decides what to render
        // once the policy check passes, so unauthorized users see the title without a back button.
        title.AddAttribute(13, "ChildContent", (RenderFragment<AuthenticationState>)(_ => button =>
        {
            button.OpenComponent<MudIconButton>(14);
            // Goes back through NavigationHistory rather than NavigationManager, so the target is
            // the previous page in the history it records.
            button.AddComponentParameter(15, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => { _navigationHistory.GoBack(); }));
            button.AddComponentParameter(16, "Size", Size.Medium);
            button.AddComponentParameter(17, "Variant", Variant.Text);
            button.AddComponentParameter(18, "Class", "my-n4");
            button.AddComponentParameter(19, "Icon", DrasalixIcons.Back);
            button.AddComponentParameter(20, "Color", Color.Primary);
            button.CloseComponent();
        }));
        title.CloseComponent();
        title.AddMarkupContent(21, "\r\n            ");
        title.OpenComponent<MudText>(22);
        title.AddComponentParameter(23, "Typo", Typo.h5);
        title.AddComponentParameter(24, "Class", "d-flex align-center");
        title.AddAttribute(25, "ChildContent", (RenderFragment)(text =>
        {
            text.OpenComponent<MudIcon>(26);
            text.AddComponentParameter(27, "Icon", DrasalixIcons.Versions);
            text.AddComponentParameter(28, "Class", "mr-1");
            text.CloseComponent();
            text.AddMarkupContent(29, "\r\n                ");
            // Looks up HeaderTitle at render time, so a changed parameter or culture shows up on
            // the next render.
            text.AddContent(30, Localizer[HeaderTitle].Value);
        }));
        title.CloseComponent();
    }

    private void BuildDetails(RenderTreeBuilder details)
    {
        details.OpenComponent<MudText>(35);
        details.AddComponentParameter(36, "Typo", Typo.body2);
        details.AddAttribute(37, "ChildContent", (RenderFragment)(text => text.AddContent(38, Journal.Name)));
        details.CloseComponent();
        details.AddMarkupContent(39, "\r\n            ");
        details.OpenComponent<MudText>(40);
        details.AddComponentParameter(41, "Typo", Typo.body2);
        details.AddAttribute(42, "ChildContent", (RenderFragment)(text => text.AddContent(43, Journal.QMCode)));
        details.CloseComponent();

        // The parameter is copied into a local once, and the lambdas below capture that copy, so
        // both lines render from the same instance.
        var version = JournalVersion;
        if (version != null)
        {
            details.OpenComponent<MudText>(44);
            details.AddComponentParameter(45, "Typo", Typo.body2);
            details.AddAttribute(46, "ChildContent", (RenderFragment)(text =>
                text.AddContent(47, Localizer["Version {0}", version.VersionIndexString].Value)));
            details.CloseComponent();

            // The date line is added only when ValidFrom has a value; the date part is formatted
            // with ToShortDateString, which follows the current culture.
            if (version.ValidFrom.HasValue)
            {
                details.OpenComponent<MudText>(48);
                details.AddComponentParameter(49, "Typo", Typo.body2);
                details.AddAttribute(50, "ChildContent", (RenderFragment)(text =>
                    text.AddContent(51, Localizer["Valid from {0}", version.ValidFrom.Value.DateTime.ToShortDateString()].Value)));
                details.CloseComponent();
            }
        }
    }
}
