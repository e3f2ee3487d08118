/*
 * Shows a read-only Telerik grid over journal rows that are passed in as a parameter, with paging
 * and sorting done in memory. BuildRenderTree lays out the columns: a created-on column, then one
 * column for each column of the journal version, then a created-by column. The grid requests each
 * page through GetData, which sorts the whole list with DoSort, slices one page with DoPagination
 * and turns each row into a dictionary. The current page and page size live in fields that the
 * grid's change callbacks update.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Localization;
using MudBlazor;
using Telerik.Blazor;
using Telerik.Blazor.Components;
using Telerik.DataSource;
using Prirovan.DigitalLabJournal.Application.JournalRows;
using Prirovan.DigitalLabJournal.Application.JournalVersions;
using Prirovan.DigitalLabJournal.Client.Components.Datatypes;
using Prirovan.DigitalLabJournal.Client.Components.Datatypes.SystemTypes.DisplayTemplates;
using Prirovan.DigitalLabJournal.Client.Contracts.Managers;
using Prirovan.DigitalLabJournal.Client.Contracts.Services;
using Prirovan.DigitalLabJournal.Client.Extensions;
using Prirovan.DigitalLabJournal.Client.Helpers;
using Prirovan.DigitalLabJournal.Client.Services;

namespace Prirovan.DigitalLabJournal.Client.Pages.JournalPages.Tablegenerator.Components;
public class PreviewRowsTable : ComponentBase
{
    [Parameter] public JournalVersionResponse JournalVersion { get; set; }

    /// <summary>
    /// This is the full set of rows, not a single page. GetData sorts and pages it in memory and
    /// reports its Count as the grid total.
    /// </summary>
    [Parameter] public List<JournalRowResponse> JournalRows { get; set; }


    #region Injections

    [Inject] private IStringLocalizer<RowsPage> _localizer { get; set; }
    [Inject] private NavigationHistory _navigationHistory { get; set; }
    [Inject] private NavigationManager _navigationManager { get; set; }
    [Inject] private ISnackbar _snackbar { get; set; }
    [Inject] private IDialogService _dialogService { get; set; }

    [Inject] private IBreadcrumbService _breadcrumbService { get; set; }
    [Inject] private ClientNavigationUrls _clientUrls { get; set; }
    [Inject] private IAppStateManager _appStateManager { get; set; }

    #endregion

    #region Variables

    /// <summary>
    /// Set in the finally block of OnInitialized. BuildRenderTree emits nothing while it is false.
    /// </summary>
    private bool _isInitialized;
    private int _pageSize = 15;
    private int _currentPage = 1;
    private List<int?> _pageSizes = [15, 30, 50, null];

    #endregion

    #region Actions Lifecycle

    protected override void OnInitialized()
    {
        base.OnInitialized();
        try
        {

        }
        finally
        {
            // Because this runs in finally, the flag is set even if the initialization body
            // throws, so the grid still renders.
            _isInitialized = true;
        }
    }

    #endregion

    #region Rendering

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Returning before anything is opened leaves the render tree empty rather than half built.
        if (!_isInitialized)
        {
            return;
        }

        builder.OpenElement(0, "div");
        builder.OpenComponent<TelerikRootComponent>(1);
        // Telerik Blazor components need a TelerikRootComponent ancestor, so the grid is rendered
        // inside its ChildContent.
        builder.AddAttribute(2, "ChildContent", (RenderFragment)(rootBuilder =>
        {
            rootBuilder.OpenComponent<TelerikGrid<Dictionary<string, object>>>(3);
            rootBuilder.AddComponentParameter(4, "Pageable", true);
            rootBuilder.AddComponentParameter(5, "Sortable", true);
            rootBuilder.AddComponentParameter(6, "Groupable", false);
            rootBuilder.AddComponentParameter(7, "Reorderable", false);
            rootBuilder.AddComponentParameter(8, "Resizable", true);
            rootBuilder.AddComponentParameter(9, "FilterMode", GridFilterMode.None);
            rootBuilder.AddComponentParameter(10, "EditMode", GridEditMode.None);
            // The grid is given OnRead instead of a Data collection. Every page change, page-size
            // change or sort change therefore calls GetData for the rows to show.
            rootBuilder.AddComponentParameter(11, "OnRead", EventCallback.Factory.Create<GridReadEventArgs>(this, GetData));
            rootBuilder.AddComponentParameter(12, "PageSize", _pageSize);
            // The page size and page are passed back in as parameters on each render. These
            // callbacks store the grid's new values so that the next render does not push the old
            // values back.
            rootBuilder.AddComponentParameter(13, "PageSizeChanged", EventCallback.Factory.Create<int>(this, value => { _pageSize = value; }));
            rootBuilder.AddComponentParameter(14, "Page", _currentPage);
            rootBuilder.AddComponentParameter(15, "PageChanged", EventCallback.Factory.Create<int>(this, value => { _currentPage = value; }));
            rootBuilder.AddAttribute(16, "GridColumns", (RenderFragment)(columnsBuilder =>
            {
                // The column order is fixed: created-on first, then the version's columns in their
                // listed order, then created-by last.
                columnsBuilder.OpenComponent<CreatedOnValue>(17);
                columnsBuilder.AddComponentParameter(18, "Localizer", (IStringLocalizer)_localizer);
                columnsBuilder.CloseComponent();

                foreach (var column in JournalVersion.Columns)
                {
                    // The column's data type chooses the display component, system or custom, and
                    // that component receives the column itself.
                    if (column.DataType.IsSystemType)
                    {
                        columnsBuilder.OpenComponent<DisplaySystemDatatype>(19);
                        columnsBuilder.AddComponentParameter(20, "Localizer", (IStringLocalizer)_localizer);
                        columnsBuilder.AddComponentParameter(21, "Column", column);
                        columnsBuilder.CloseComponent();
                    }
                    else
                    {
                        columnsBuilder.OpenComponent<DisplayCustomDatatype>(22);
                        columnsBuilder.AddComponentParameter(23, "Localizer", (IStringLocalizer)_localizer);
                        columnsBuilder.AddComponentParameter(24, "Column", column);
                        columnsBuilder.CloseComponent();
                    }
                }

                columnsBuilder.OpenComponent<CreatedByValue>(25);
                columnsBuilder.AddComponentParameter(26, "Localizer", (IStringLocalizer)_localizer);
                columnsBuilder.CloseComponent();
            }));
            rootBuilder.CloseComponent();
        }));
        builder.CloseComponent();
        builder.CloseElement();
    }

    #endregion

    private void GetData(GridReadEventArgs args)
    {
        // The whole list is sorted before paging, so the order runs across all pages and not just
        // within the current one.
        var sortedData = DoSort(JournalRows, args.Request.Sorts);
        var listToReturn = DoPagination(sortedData, args.Request.Page, args.Request.PageSize);

        // The cast matches the grid's item type, Dictionary<string, object>.
        args.Data = listToReturn.Select(li => (Dictionary<string, object>)li.AsDictionary()).ToList();
        // The total is the count of all rows, not of the page, so the pager can show the full page
        // count.
        args.Total = JournalRows.Count;
    }

    /// <summary>
    /// The page number is 1-based. For example, page 3 with size 15 skips 30 rows and takes rows 31
    /// to 45. A page past the end gives an empty list.
    /// </summary>
    public List<JournalRowResponse> DoPagination(List<JournalRowResponse> data, int pageNumber, int pageSize)
    {
        var newRows = new List<JournalRowResponse>();
        newRows.AddRange(data.Skip(pageSize * (pageNumber - 1)).Take(pageSize));

        return newRows;
    }

    /// <summary>
    /// When sorts is null, the input list is returned as it is. Each descriptor re-sorts the whole
    /// current list. Because OrderBy is stable, a later descriptor becomes the main key and earlier
    /// ones only break ties.
    /// </summary>
    private List<JournalRowResponse> DoSort(List<JournalRowResponse> data, IList<SortDescriptor>? sorts)
    {
        if (sorts is not null)
        {
            foreach (var sortDescriptor in sorts)
            {
                // The names CreatedOn, CreatedById and CreatedByName map to fixed row fields. Any
                // other member is taken as a column name and looked up with First among each row's
                // values, which throws if a row has no value with that name. A direction other
                // than ascending or descending throws ArgumentOutOfRangeException.
                data = sortDescriptor.Member switch
                {
                    "CreatedOn" => sortDescriptor.SortDirection switch
                    {
                        ListSortDirection.Ascending => data.OrderBy(li => li.CreatedOn.DateTime).ToList(),
                        ListSortDirection.Descending => data.OrderByDescending(li => li.CreatedOn.DateTime).ToList(),
                        _ => throw new ArgumentOutOfRangeException()
                    },
                    "CreatedById" => sortDescriptor.SortDirection switch
                    {
                        ListSortDirection.Ascending => data.OrderBy(li => li.CreatedById).ToList(),
                        ListSortDirection.Descending => data.OrderByDescending(li => li.CreatedById).ToList(),
                        _ => throw new ArgumentOutOfRangeException()
                    },
                    "CreatedByName" => sortDescriptor.SortDirection switch
                    {
                        ListSortDirection.Ascending => data.OrderBy(li => li.AggregatedData.CreatedByName).ToList(),
                        ListSortDirection.Descending => data.OrderByDescending(li => li.AggregatedData.CreatedByName).ToList(),
                        _ => throw new ArgumentOutOfRangeException()
                    },
                    _ => sortDescriptor.SortDirection switch
                    {
                        ListSortDirection.Ascending => data.OrderBy(li => li.Values
                            .First(na => na.ColumnName.Equals(sortDescriptor.Member)).Value).ToList(),
                        ListSortDirection.Descending => data.OrderByDescending(li => li.Values
                            .First(na => na.ColumnName.Equals(sortDescriptor.Member)).Value).ToList(),
                        _ => throw new ArgumentOutOfRangeException()
                    }
                };
            }
        }

        return data;
    }
}
