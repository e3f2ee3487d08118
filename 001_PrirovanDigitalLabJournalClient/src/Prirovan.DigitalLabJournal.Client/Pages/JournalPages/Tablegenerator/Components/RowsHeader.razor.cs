/*
 * Renders the header bar above a journal's entries. It has three parts: a title with an optional
 * back button, a "created after" date filter with an add-entry button, and an information column
 * with the QM code, version, valid-from date and description. The parent must set Journal and
 * JournalVersion before rendering, because the title, the information and DisableAddRowButton
 * dereference both with !. The date takes part in a two-way binding: each edit goes back through
 * CreatedAfterChanged, while applying it raises OnApplyDate. The add button raises OnAdd with the
 * current journal. AuthorizeView policies decide whether the back and add buttons appear.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using MudBlazor;
using Prirovan.DigitalLabJournal.Application.JournalVersions;
using Prirovan.DigitalLabJournal.Application.Journals;
using Prirovan.DigitalLabJournal.Client.Components;
using Prirovan.DigitalLabJournal.Client.Contracts.Managers;
using Prirovan.DigitalLabJournal.Client.Contracts.Services;
using Prirovan.DigitalLabJournal.Client.Helpers;
using Prirovan.DigitalLabJournal.Client.Layouts;
using Prirovan.DigitalLabJournal.Client.Pages.JournalPages.Tablegenerator.Components;
using Prirovan.DigitalLabJournal.Client.Services;

namespace Prirovan.DigitalLabJournal.Client.Pages.JournalPages.Tablegenerator.Components;

/// <summary>
/// Holds no state of its own besides its parameters; all actions are reported to the parent through
/// callbacks.
/// </summary>
public class RowsHeader : ComponentBase
{
    [Parameter] public JournalResponse? Journal { get; set; }
    [Parameter] public JournalVersionResponse? JournalVersion { get; set; }
    [Parameter] public EventCallback<JournalResponse> OnAdd { get; set; }
    /// <summary>
    /// Paired with CreatedAfterChanged by name, so a parent can bind it two-way; the parent's own
    /// value replaces the local one on its next render.
    /// </summary>
    [Parameter] public DateTimeOffset? CreatedAfter { get; set; }
    [Parameter] public EventCallback<DateTimeOffset?> CreatedAfterChanged { get; set; }
    [Parameter] public EventCallback OnApplyDate { get; set; }
    
    /// <summary>
    /// Uses the RowsPage resources, so these strings share translations with that page.
    /// </summary>
    [Inject] private IStringLocalizer<RowsPage> _localizer { get; set; } = default!;

    [Inject] private NavigationHistory _navigationHistory { get; set; } = default!;
    [Inject] private NavigationManager _navigationManager { get; set; } = default!;
    [Inject] private ISnackbar _snackbar { get; set; } = default!;
    [Inject] private IDialogService _dialogService { get; set; } = default!;
    [Inject] private IBreadcrumbService _breadcrumbService { get; set; } = default!;
    [Inject] private ClientNavigationUrls _clientUrls { get; set; } = default!;
    [Inject] private IAppStateManager _appStateManager { get; set; } = default!;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // On small screens the outer paper stacks its two columns, and from the md breakpoint up
        // it lays them out in a row. The left column grows and holds the title and filters; the
        // right column holds the information.
        builder.OpenElement(0, "div");
        builder.OpenComponent<MudPaper>(1);
        builder.AddComponentParameter(2, "Class", "d-flex flex-md-row flex-column gap-2 pa-4 mb-4");
        // Sequence numbers restart at 0 inside each RenderFragment because each fragment writes
        // its own frames; they only need to be unique and fixed within one builder call.
        builder.AddAttribute(3, "ChildContent", (RenderFragment)(paperBuilder =>
        {
            paperBuilder.OpenComponent<MudPaper>(0);
            paperBuilder.AddComponentParameter(1, "Elevation", 0);
            paperBuilder.AddComponentParameter(2, "Class", "d-flex flex-grow-1 flex-column gap-2");
            paperBuilder.AddAttribute(3, "ChildContent", (RenderFragment)(columnBuilder =>
            {
                columnBuilder.OpenComponent<MudPaper>(0);
                columnBuilder.AddComponentParameter(1, "Elevation", 0);
                columnBuilder.AddComponentParameter(2, "Class", "d-flex flex-grow-1 align-center");
                columnBuilder.AddAttribute(3, "ChildContent", (RenderFragment)RenderTitle);
                columnBuilder.CloseComponent();

                columnBuilder.OpenComponent<MudPaper>(4);
                columnBuilder.AddComponentParameter(5, "Elevation", 0);
                columnBuilder.AddComponentParameter(6, "Class", "d-flex flex-1 flex-lg-row flex-column align-lg-center gap-2");
                columnBuilder.AddAttribute(7, "ChildContent", (RenderFragment)RenderFilters);
                columnBuilder.CloseComponent();
            }));
            paperBuilder.CloseComponent();

            paperBuilder.OpenComponent<MudPaper>(4);
            paperBuilder.AddComponentParameter(5, "Elevation", 0);
            paperBuilder.AddComponentParameter(6, "Class", "d-flex align-center");
            paperBuilder.AddAttribute(7, "ChildContent", (RenderFragment)(informationBuilder =>
            {
                informationBuilder.OpenComponent<MudPaper>(0);
                informationBuilder.AddComponentParameter(1, "Elevation", 0);
                informationBuilder.AddComponentParameter(2, "Class", "information-container");
                informationBuilder.AddAttribute(3, "ChildContent", (RenderFragment)RenderInformation);
                informationBuilder.CloseComponent();
            }));
            paperBuilder.CloseComponent();
        }));
        builder.CloseComponent();
        builder.CloseElement();
    }

    /// <summary>
    /// The back button uses NavigationHistory.GoBack. It appears only for users who meet the
    /// "Permissions.Journals.View" policy, while the title text is shown to everyone.
    /// </summary>
    private void RenderTitle(RenderTreeBuilder builder)
    {
        builder.OpenComponent<AuthorizeView>(0);
        builder.AddComponentParameter(1, "Policy", "Permissions.Journals.View");
        // The AuthenticationState argument is ignored; only the policy check matters here.
        builder.AddAttribute(2, "ChildContent", (RenderFragment<AuthenticationState>)(_ => backBuilder =>
        {
            backBuilder.OpenComponent<MudIconButton>(0);
            backBuilder.AddComponentParameter(1, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => _navigationHistory.GoBack()));
            backBuilder.AddComponentParameter(2, "Size", Size.Medium);
            backBuilder.AddComponentParameter(3, "Variant", Variant.Text);
            backBuilder.AddComponentParameter(4, "Class", "my-n4");
            backBuilder.AddComponentParameter(5, "Icon", DrasalixIcons.Back);
            backBuilder.AddComponentParameter(6, "Color", Color.Primary);
            backBuilder.CloseComponent();
        }));
        builder.CloseComponent();

        // Sequence 3 continues after the AuthorizeView's 0 to 2 in the same builder.
        builder.OpenComponent<MudText>(3);
        builder.AddComponentParameter(4, "Typo", Typo.h5);
        builder.AddComponentParameter(5, "Class", "d-flex align-center gap-2");
        builder.AddAttribute(6, "ChildContent", (RenderFragment)(textBuilder =>
        {
            textBuilder.OpenComponent<MudIcon>(0);
            textBuilder.AddComponentParameter(1, "Icon", DrasalixIcons.Entries);
            textBuilder.AddComponentParameter(2, "Class", "mr-1");
            textBuilder.CloseComponent();
            textBuilder.AddContent(3, _localizer["Entries"].Value);
            textBuilder.OpenComponent<MudText>(4);
            textBuilder.AddComponentParameter(5, "Typo", Typo.h5);
            textBuilder.AddAttribute(6, "ChildContent", (RenderFragment)(nameBuilder =>
            {
                nameBuilder.AddContent(0, "(");
                // Journal! means a missing Journal throws here at render time instead of showing
                // an empty name.
                nameBuilder.AddContent(1, Journal!.Name);
                nameBuilder.AddContent(2, ")");
            }));
            textBuilder.CloseComponent();
        }));
        builder.CloseComponent();
    }

    private void RenderFilters(RenderTreeBuilder builder)
    {
        builder.OpenComponent<DateOnlyInput>(0);
        builder.AddComponentParameter(1, "Label", _localizer["Created after"].Value);
        builder.AddComponentParameter(2, "ShowApplyButton", true);
        builder.AddComponentParameter(3, "ApplyButtonText", _localizer["Apply Date"].Value);
        builder.AddComponentParameter(4, "Style", "margin-top: -3px;");
        // Wraps the parent's OnApplyDate so the input's apply button triggers the parent's handler
        // directly.
        builder.AddComponentParameter(5, "OnApply", EventCallback.Factory.Create(this, OnApplyDate));
        builder.AddComponentParameter(6, "Value", CreatedAfter);
        // Routed through HandleCreatedAfterChanged so the local value updates before the parent is
        // told.
        builder.AddComponentParameter(7, "ValueChanged", EventCallback.Factory.Create<DateTimeOffset?>(this, HandleCreatedAfterChanged));
        builder.CloseComponent();

        builder.OpenComponent<AuthorizeView>(8);
        builder.AddComponentParameter(9, "Policy", "Permissions.Rows.Create");
        builder.AddAttribute(10, "ChildContent", (RenderFragment<AuthenticationState>)(_ => addBuilder =>
        {
            addBuilder.OpenComponent<MudButton>(0);
            // OnAdd receives whatever Journal is set at click time.
            addBuilder.AddComponentParameter(1, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnAdd.InvokeAsync(Journal)));
            // Evaluated on each render, so the button's state follows the current Journal and
            // JournalVersion.
            addBuilder.AddComponentParameter(2, "Disabled", DisableAddRowButton());
            addBuilder.AddComponentParameter(3, "Size", Size.Large);
            addBuilder.AddComponentParameter(4, "Variant", Variant.Outlined);
            addBuilder.AddComponentParameter(5, "Color", Color.Primary);
            addBuilder.AddAttribute(6, "ChildContent", (RenderFragment)(buttonBuilder =>
            {
                buttonBuilder.OpenComponent<MudIcon>(0);
                buttonBuilder.AddComponentParameter(1, "Icon", DrasalixIcons.Add);
                buttonBuilder.CloseComponent();
                buttonBuilder.OpenComponent<MudText>(2);
                buttonBuilder.AddAttribute(3, "ChildContent", (RenderFragment)(labelBuilder => labelBuilder.AddContent(0, _localizer["Entries"].Value)));
                buttonBuilder.CloseComponent();
            }));
            addBuilder.CloseComponent();
        }));
        builder.CloseComponent();
    }

    private void RenderInformation(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudText>(0);
        builder.AddComponentParameter(1, "Typo", Typo.body2);
        // The QM code is shown as is, with no label.
        builder.AddAttribute(2, "ChildContent", (RenderFragment)(codeBuilder => codeBuilder.AddContent(0, Journal!.QMCode)));
        builder.CloseComponent();

        builder.OpenComponent<MudText>(3);
        builder.AddComponentParameter(4, "Typo", Typo.body2);
        builder.AddAttribute(5, "ChildContent", (RenderFragment)(versionBuilder =>
            versionBuilder.AddContent(0, _localizer["Version {0}", JournalVersion!.VersionIndexString].Value)));
        builder.CloseComponent();

        // The line appears only when a valid-from date exists. DateTimeOffset.DateTime takes the
        // stored clock time without converting it to local time, and ToShortDateString formats it
        // in the current culture.
        if (JournalVersion!.ValidFrom.HasValue)
        {
            builder.OpenComponent<MudText>(6);
            builder.AddComponentParameter(7, "Typo", Typo.body2);
            builder.AddAttribute(8, "ChildContent", (RenderFragment)(validFromBuilder =>
                validFromBuilder.AddContent(0, _localizer["Valid from {0}", JournalVersion.ValidFrom.Value.DateTime.ToShortDateString()].Value)));
            builder.CloseComponent();
        }

        // A null or empty description renders nothing, but whitespace-only text still produces a
        // line.
        if (!string.IsNullOrEmpty(JournalVersion.Description))
        {
            builder.OpenComponent<MudText>(9);
            builder.AddComponentParameter(10, "Typo", Typo.body2);
            builder.AddComponentParameter(11, "Class", "description-container");
            builder.AddAttribute(12, "ChildContent", (RenderFragment)(descriptionBuilder =>
                descriptionBuilder.AddContent(0, JournalVersion.Description)));
            builder.CloseComponent();
        }
    }

    /// <summary>
    /// Assigning the parameter locally updates the input at once; the parent's bound value takes
    /// over again when it re-renders this component.
    /// </summary>
    private async Task HandleCreatedAfterChanged(DateTimeOffset? createdAfter)
    {
        CreatedAfter = createdAfter;
        await CreatedAfterChanged.InvokeAsync(CreatedAfter);
    }

    /// <summary>
    /// Disabled when the journal is locked or when the displayed version is not the active one. For
    /// example, viewing an older version whose Id differs from AggregatedData.ActiveVersionId
    /// disables the button even for an unlocked journal.
    /// </summary>
    private bool DisableAddRowButton()
        => Journal!.IsLocked || Journal.AggregatedData.ActiveVersionId != JournalVersion!.Id;
}
