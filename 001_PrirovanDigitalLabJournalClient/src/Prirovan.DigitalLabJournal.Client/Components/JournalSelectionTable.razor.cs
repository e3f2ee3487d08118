/*
 * Renders a searchable, sortable, paged MudTable of journals in which each row has a button that
 * adds or removes that journal from a selection list owned by the parent. The search box writes
 * _searchTerm, and FilterJournals reads it as the table's per-item filter. Each row's button calls
 * ToggleJournalSelection, which builds a new list and reports it through SelectedJournalsChanged.
 * Button text and row highlighting both go through CheckIsSelected, which matches journals by Id.
 * The toggle itself matches with the list's own Contains and Remove, so it relies on
 * JournalResponse equality.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;

using MudBlazor;

using Prirovan.DigitalLabJournal.Application.Journals;
using Prirovan.DigitalLabJournal.Client.Contracts.Managers;
using Prirovan.DigitalLabJournal.Client.Contracts.Services;
using Prirovan.DigitalLabJournal.Client.Helpers;
using Prirovan.DigitalLabJournal.Client.Layouts;
using Prirovan.DigitalLabJournal.Client.Services;

namespace Prirovan.DigitalLabJournal.Client.Components;

public class JournalSelectionTable : ComponentBase
{
    /// <summary>
    /// Holds the text from the toolbar search field. When it is null, empty or whitespace,
    /// FilterJournals lets every journal through.
    /// </summary>
    private string? _searchTerm;

    [Parameter]
    public List<JournalResponse> SelectedJournals { get; set; }

    [Parameter]
    public EventCallback<List<JournalResponse>> SelectedJournalsChanged { get; set; }

    [Parameter]
    public List<JournalResponse> Journals { get; set; }

    [Inject]
    private IStringLocalizer<JournalSelectionTable> _localizer { get; set; }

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

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // The sequence numbers are fixed constants that Blazor uses to diff renders, so they must
        // not be computed at run time. The jumps from 9 to 19, 40, 64 and 68 leave room for the
        // numbers used inside each fragment builder.
        builder.OpenElement(0, "div");

        builder.OpenComponent<MudTable<JournalResponse>>(1);
        builder.AddComponentParameter(2, "Items", Journals);
        builder.AddComponentParameter(3, "Hover", true);
        builder.AddComponentParameter(4, "Dense", true);
        builder.AddComponentParameter(5, "Striped", true);
        // MudTable calls this for each item on every render, so a change to _searchTerm narrows
        // the rows without any other refresh step.
        builder.AddComponentParameter(6, "Filter", new Func<JournalResponse, bool>(FilterJournals));
        builder.AddComponentParameter(7, "SortLabel", (string)_localizer["Sort By"]);
        // MudTable calls this once per row to get an inline style. It returns an empty string for
        // rows that are not selected.
        builder.AddComponentParameter(8, "RowStyleFunc", new Func<JournalResponse, int, string>(HighlightSelectedJournal));
        builder.AddComponentParameter(9, "ToolBarContent", (RenderFragment)BuildToolBar);
        builder.AddComponentParameter(19, "HeaderContent", (RenderFragment)BuildHeader);
        builder.AddComponentParameter(40, "RowTemplate", (RenderFragment<JournalResponse>)BuildRow);
        builder.AddComponentParameter(64, "NoRecordsContent", (RenderFragment)BuildNoRecords);
        builder.AddComponentParameter(68, "PagerContent", (RenderFragment)BuildPager);
        builder.CloseComponent();

        builder.CloseElement();
    }

    private void BuildToolBar(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudTextField<string>>(10);
        builder.AddComponentParameter(11, "Class", "mb-9");
        builder.AddComponentParameter(12, "Immediate", true);
        builder.AddComponentParameter(13, "Placeholder", (string)_localizer["Search"]);
        builder.AddComponentParameter(14, "Adornment", Adornment.Start);
        builder.AddComponentParameter(15, "AdornmentIcon", DrasalixIcons.Search);
        builder.AddComponentParameter(16, "IconSize", Size.Medium);
        builder.AddComponentParameter(17, "Value", _searchTerm);
        // The callback is created with this component as its receiver, so each change also
        // re-renders this component. Together with Immediate, the table refilters as the user
        // types.
        builder.AddComponentParameter(18, "ValueChanged", EventCallback.Factory.Create<string>(this, value => _searchTerm = value));
        builder.CloseComponent();
    }

    private void BuildHeader(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudTh>(20);
        builder.AddComponentParameter(21, "Class", "name-column-header");
        builder.AddComponentParameter(22, "ChildContent", (RenderFragment)(headerBuilder =>
        {
            // BuildSortLabel uses this number and the four after it (23 to 27). That is why the
            // next header starts at 29.
            BuildSortLabel(headerBuilder, 23, (string)_localizer["Name"], x => x.Name, (string)_localizer["Journal Name"]);
        }));
        builder.CloseComponent();

        builder.OpenComponent<MudTh>(29);
        builder.AddComponentParameter(30, "Class", "unit-column-header");
        builder.AddComponentParameter(31, "ChildContent", (RenderFragment)(headerBuilder =>
        {
            // This label uses sequence numbers 32 to 36, which sit below the 38 used by the third
            // header cell.
            BuildSortLabel(headerBuilder, 32, (string)_localizer["QM Code"], x => x.QMCode, (string)_localizer["QM Code"]);
        }));
        builder.CloseComponent();

        builder.OpenComponent<MudTh>(38);
        builder.AddComponentParameter(39, "Class", "operation-column-header");
        // The operation column has no sort label because its cells hold only the select button.
        builder.CloseComponent();
    }

    /// <summary>
    /// Adds a MudTableSortLabel whose SortBy picks the property MudTable orders rows by. It uses
    /// sequence, sequence+1, sequence+2, sequence+3 and sequence+4, so callers must keep that whole
    /// range free.
    /// </summary>
    private static void BuildSortLabel(
        RenderTreeBuilder builder,
        int sequence,
        string sortLabel,
        Func<JournalResponse, object> sortBy,
        string text)
    {
        builder.OpenComponent<MudTableSortLabel<JournalResponse>>(sequence);
        builder.AddComponentParameter(sequence + 1, "SortLabel", sortLabel);
        builder.AddComponentParameter(sequence + 2, "SortBy", sortBy);
        builder.AddComponentParameter(sequence + 3, "ChildContent", (RenderFragment)(labelBuilder =>
        {
            labelBuilder.AddContent(sequence + 4, text);
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// Builds one row's cells from the journal passed in. Every row reuses the same sequence
    /// numbers, which is fine because each row is its own fragment.
    /// </summary>
    private RenderFragment BuildRow(JournalResponse context) => builder =>
    {
        builder.OpenComponent<MudTd>(41);
        builder.AddComponentParameter(42, "DataLabel", (string)_localizer["Name"]);
        builder.AddComponentParameter(43, "ChildContent", (RenderFragment)(cellBuilder =>
        {
            cellBuilder.AddContent(44, context.Name);
        }));
        builder.CloseComponent();

        builder.OpenComponent<MudTd>(46);
        builder.AddComponentParameter(47, "DataLabel", (string)_localizer["QM Code"]);
        builder.AddComponentParameter(48, "ChildContent", (RenderFragment)(cellBuilder =>
        {
            cellBuilder.AddContent(49, context.QMCode);
        }));
        builder.CloseComponent();

        builder.OpenComponent<MudTd>(51);
        builder.AddComponentParameter(52, "ChildContent", (RenderFragment)(cellBuilder =>
        {
            cellBuilder.OpenComponent<MudButton>(53);
            // The lambda captures this row's context, so each button toggles only its own journal.
            cellBuilder.AddComponentParameter(54, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => ToggleJournalSelection(context)));
            cellBuilder.AddComponentParameter(55, "Size", Size.Small);
            cellBuilder.AddComponentParameter(56, "Variant", Variant.Filled);
            cellBuilder.AddComponentParameter(57, "Color", Color.Success);
            cellBuilder.AddComponentParameter(58, "Class", "my-1");
            cellBuilder.AddComponentParameter(59, "FullWidth", true);
            cellBuilder.AddComponentParameter(60, "ChildContent", (RenderFragment)(buttonBuilder =>
            {
                buttonBuilder.OpenComponent<MudText>(61);
                buttonBuilder.AddComponentParameter(62, "ChildContent", (RenderFragment)(textBuilder =>
                {
                    textBuilder.AddContent(63, GetSelectButtonText(context));
                }));
                buttonBuilder.CloseComponent();
            }));
            cellBuilder.CloseComponent();
        }));
        builder.CloseComponent();
    };

    private void BuildNoRecords(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudText>(65);
        builder.AddComponentParameter(66, "ChildContent", (RenderFragment)(textBuilder =>
        {
            textBuilder.AddContent(67, (string)_localizer["No data available."]);
        }));
        builder.CloseComponent();
    }

    private void BuildPager(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudTablePager>(69);
        builder.CloseComponent();
    }

    /// <summary>
    /// A journal passes if its Name or its QMCode contains the search term, ignoring case. For
    /// example, the term "ab" matches the Name "Lab A". A null Name or QMCode counts as no match
    /// because of ?? false and does not throw.
    /// </summary>
    private bool FilterJournals(JournalResponse journal)
    {
        if (string.IsNullOrWhiteSpace(_searchTerm))
        {
            return true;
        }

        if (journal.Name?.Contains(_searchTerm, StringComparison.OrdinalIgnoreCase) ?? false)
        {
            return true;
        }

        if (journal.QMCode?.Contains(_searchTerm, StringComparison.OrdinalIgnoreCase) ?? false)
        {
            return true;
        }

        return false;
    }

    private string GetSelectButtonText(JournalResponse journalResponse)
    {
        bool isSelected = CheckIsSelected(journalResponse);
        // Looks up the localized text. The key depends on whether a journal with the same Id is in
        // SelectedJournals.
        return _localizer[isSelected ? "Unselect" : "Select"];
    }

    private async Task ToggleJournalSelection(JournalResponse journalResponse)
    {
        // Copies the list so the parent's list instance is never changed in place and the parent
        // gets a new reference. The copy constructor throws if SelectedJournals is null, so the
        // parent must supply a list.
        SelectedJournals = new List<JournalResponse>(SelectedJournals);

        // Contains and Remove use JournalResponse's own equality, not the Id comparison that
        // CheckIsSelected uses.
        if (SelectedJournals.Contains(journalResponse))
        {
            SelectedJournals.Remove(journalResponse);
        }
        else
        {
            SelectedJournals.Add(journalResponse);
        }

        // Hands the new list to the parent, as with @bind-SelectedJournals. The parent keeps it
        // and passes it back down on the next render.
        await SelectedJournalsChanged.InvokeAsync(SelectedJournals);
    }

    private string HighlightSelectedJournal(
        JournalResponse journal,
        int rowIndex)
    {
        if (CheckIsSelected(journal))
        {
            // Tints the background of selected rows. The same Id check drives the Select or
            // Unselect text, so the tint and the button text always agree.
            return "background-color: #00c85347";
        }

        return string.Empty;
    }

    private bool CheckIsSelected(JournalResponse journalResponse)
    {
        // Matches by Id only. For example, if SelectedJournals holds journals with Ids 3 and 7, a
        // row whose journal has Id 7 counts as selected even when that row holds a different
        // object.
        return SelectedJournals.Select(x => x.Id)
            .Contains(journalResponse.Id);
    }
}
