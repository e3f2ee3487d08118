/*
 * Renders the header card of the row edit page from the Journal and JournalVersion parameters. The
 * first row holds an optional back button and the localized "Edit Entry" title. The second row
 * lists the journal name, the optional version description, the QM code, the version label and an
 * optional valid-from date. HideBackButton removes the back button and also flattens the outer
 * card to elevation 0. The component keeps no state of its own: each render reads the parameters
 * again, and the back button's only action is NavigationHistory.GoBack.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using MudBlazor;
using Prirovan.DigitalLabJournal.Application.Journals;
using Prirovan.DigitalLabJournal.Application.JournalVersions;
using Prirovan.DigitalLabJournal.Client.Contracts.Managers;
using Prirovan.DigitalLabJournal.Client.Contracts.Services;
using Prirovan.DigitalLabJournal.Client.Helpers;
using Prirovan.DigitalLabJournal.Client.Layouts;
using Prirovan.DigitalLabJournal.Client.Services;

namespace Prirovan.DigitalLabJournal.Client.Pages.JournalPages.Formgenerator.Components;

public class EditRowHeader : ComponentBase
{
    /// <summary>
    /// Typed on EditRowPage, so the lookups use that page's resource strings, not this component's.
    /// </summary>
    [Inject] private IStringLocalizer<EditRowPage> _localizer { get; set; }
    [Inject] private NavigationHistory _navigationHistory { get; set; }
    [Inject] private NavigationManager _navigationManager { get; set; }

    [Inject] private ISnackbar _snackbar { get; set; }
    [Inject] private IDialogService _dialogService { get; set; }
    [Inject] private IBreadcrumbService _breadcrumbService { get; set; }
    [Inject] private ClientNavigationUrls _clientUrls { get; set; }
    [Inject] private IAppStateManager _appStateManager { get; set; }

    /// <summary>
    /// Dereferenced during render for Name and QMCode, so it must be set before the component
    /// renders.
    /// </summary>
    [Parameter] public JournalResponse Journal { get; set; }
    /// <summary>
    /// Also read without null checks for Description, VersionIndexString and ValidFrom.
    /// </summary>
    [Parameter] public JournalVersionResponse JournalVersion { get; set; }
    [Parameter] public bool HideBackButton { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudPaper>(0);
        // A raised card (elevation 1) appears only when the back button is shown; with
        // HideBackButton it renders flat (elevation 0).
        builder.AddComponentParameter(1, "Elevation", HideBackButton ? 0 : 1);
        builder.AddComponentParameter(2, "Class", "d-flex flex-grow-1 flex-column gap-2 pa-4 mb-4");
        builder.AddAttribute(3, "ChildContent", (RenderFragment)(outerBuilder =>
        {
            outerBuilder.OpenComponent<MudPaper>(0);
            outerBuilder.AddComponentParameter(1, "Elevation", 0);
            outerBuilder.AddComponentParameter(2, "Class", "d-flex flex-grow-1 align-center");
            outerBuilder.AddAttribute(3, "ChildContent", (RenderFragment)(titleRowBuilder =>
            {
                titleRowBuilder.OpenComponent<MudPaper>(0);
                titleRowBuilder.AddComponentParameter(1, "Elevation", 0);
                titleRowBuilder.AddComponentParameter(2, "Class", "d-flex flex-grow-1 align-center");
                titleRowBuilder.AddAttribute(3, "ChildContent", (RenderFragment)(titleBuilder =>
                {
                    // When HideBackButton is true the whole AuthorizeView is left out, so the
                    // title starts at the left edge.
                    if (!HideBackButton)
                    {
                        // AuthorizeView renders its child content only for users who meet the
                        // "Permissions.Rows.View" policy; others see no back button.
                        titleBuilder.OpenComponent<AuthorizeView>(0);
                        titleBuilder.AddComponentParameter(1, "Policy", "Permissions.Rows.View");
                        // The authentication state passed as context is not read; the policy check
                        // alone decides.
                        titleBuilder.AddAttribute(2, "ChildContent", (RenderFragment<AuthenticationState>)(context => backBuilder =>
                        {
                            backBuilder.OpenComponent<MudIconButton>(0);
                            // Goes back through the app's NavigationHistory service rather than a
                            // fixed URL.
                            backBuilder.AddComponentParameter(1, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => _navigationHistory.GoBack()));
                            backBuilder.AddComponentParameter(2, "Size", Size.Medium);
                            backBuilder.AddComponentParameter(3, "Variant", Variant.Text);
                            // The negative vertical margin keeps the icon button from making the
                            // title row taller.
                            backBuilder.AddComponentParameter(4, "Class", "my-n4");
                            backBuilder.AddComponentParameter(5, "Icon", DrasalixIcons.Back);
                            backBuilder.AddComponentParameter(6, "Color", Color.Primary);
                            backBuilder.CloseComponent();
                        }));
                        titleBuilder.CloseComponent();
                    }

                    // The sequence numbers continue at 3 after the conditional block, so the title
                    // keeps the same numbers whether or not the back button renders.
                    titleBuilder.OpenComponent<MudText>(3);
                    titleBuilder.AddComponentParameter(4, "Typo", Typo.h5);
                    titleBuilder.AddComponentParameter(5, "Class", "d-flex align-center");
                    titleBuilder.AddAttribute(6, "ChildContent", (RenderFragment)(textBuilder =>
                    {
                        textBuilder.OpenComponent<MudIcon>(0);
                        textBuilder.AddComponentParameter(1, "Icon", DrasalixIcons.Entries);
                        textBuilder.AddComponentParameter(2, "Class", "mr-1");
                        textBuilder.CloseComponent();
                        // The entries icon and the localized "Edit Entry" text share one MudText,
                        // centred by its flex classes.
                        textBuilder.AddContent(3, _localizer["Edit Entry"].Value);
                    }));
                    titleBuilder.CloseComponent();
                }));
                titleRowBuilder.CloseComponent();
            }));
            outerBuilder.CloseComponent();

            outerBuilder.OpenComponent<MudPaper>(4);
            outerBuilder.AddComponentParameter(5, "Elevation", 0);
            // On large screens the name block and the version block sit side by side; on smaller
            // screens they stack.
            outerBuilder.AddComponentParameter(6, "Class", "d-flex flex-lg-row flex-column flex-grow-1");
            outerBuilder.AddAttribute(7, "ChildContent", (RenderFragment)(detailsBuilder =>
            {
                detailsBuilder.OpenComponent<MudPaper>(0);
                detailsBuilder.AddComponentParameter(1, "Elevation", 0);
                // flex-grow-1 lets the name and description column take the free width and push
                // the version block to the right edge.
                detailsBuilder.AddComponentParameter(2, "Class", "d-flex flex-column flex-grow-1");
                detailsBuilder.AddAttribute(3, "ChildContent", (RenderFragment)(nameBuilder =>
                {
                    nameBuilder.OpenComponent<MudText>(0);
                    nameBuilder.AddAttribute(1, "ChildContent", (RenderFragment)(textBuilder =>
                    {
                        // The journal name is wrapped in a raw b element, so it is always bold.
                        textBuilder.OpenElement(0, "b");
                        textBuilder.AddContent(1, Journal.Name);
                        textBuilder.CloseElement();
                    }));
                    nameBuilder.CloseComponent();

                    // A null or empty description adds no line, so the name stands alone.
                    if (!string.IsNullOrEmpty(JournalVersion.Description))
                    {
                        nameBuilder.OpenComponent<MudText>(2);
                        nameBuilder.AddAttribute(3, "ChildContent", (RenderFragment)(textBuilder =>
                        {
                            textBuilder.AddContent(0, JournalVersion.Description);
                        }));
                        nameBuilder.CloseComponent();
                    }
                }));
                detailsBuilder.CloseComponent();

                detailsBuilder.OpenComponent<MudPaper>(4);
                detailsBuilder.AddComponentParameter(5, "Elevation", 0);
                detailsBuilder.AddAttribute(6, "ChildContent", (RenderFragment)(versionBuilder =>
                {
                    versionBuilder.OpenComponent<MudText>(0);
                    versionBuilder.AddComponentParameter(1, "Typo", Typo.body2);
                    versionBuilder.AddAttribute(2, "ChildContent", (RenderFragment)(textBuilder =>
                    {
                        // The QM code is printed as given, with no label or localization.
                        textBuilder.AddContent(0, Journal.QMCode);
                    }));
                    versionBuilder.CloseComponent();

                    versionBuilder.OpenComponent<MudText>(3);
                    versionBuilder.AddComponentParameter(4, "Typo", Typo.body2);
                    versionBuilder.AddAttribute(5, "ChildContent", (RenderFragment)(textBuilder =>
                    {
                        // VersionIndexString is placed into the localized "Version {0}" template,
                        // so translations decide where the number goes.
                        textBuilder.AddContent(0, _localizer["Version {0}", JournalVersion.VersionIndexString].Value);
                    }));
                    versionBuilder.CloseComponent();

                    // The valid-from line appears only when the version has a ValidFrom value.
                    if (JournalVersion.ValidFrom.HasValue)
                    {
                        versionBuilder.OpenComponent<MudText>(6);
                        versionBuilder.AddComponentParameter(7, "Typo", Typo.body2);
                        versionBuilder.AddAttribute(8, "ChildContent", (RenderFragment)(textBuilder =>
                        {
                            // DateTime takes the offset value's clock time without converting it,
                            // and ToShortDateString formats that date in the current culture.
                            textBuilder.AddContent(0, _localizer["Valid from {0}", JournalVersion.ValidFrom.Value.DateTime.ToShortDateString()].Value);
                        }));
                        versionBuilder.CloseComponent();
                    }
                }));
                detailsBuilder.CloseComponent();
            }));
            outerBuilder.CloseComponent();
        }));
        builder.CloseComponent();
    }
}
