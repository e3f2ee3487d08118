/*
 * Code-behind for a Telerik grid of journal rows that sorts and pages an in-memory list on the
 * client and hands each page to the grid as dictionaries. On initialization it reads the user's
 * edit permission and computes the action column's position. After rendering, it reorders the grid
 * columns once using their numeric ids. Edit buttons check the permission and a per-row "Editable"
 * value before raising OnEditRow with the row id, and RefreshGrid lets a parent rebind the grid so
 * GetData runs again.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using MudBlazor;
using Prirovan.DigitalLabJournal.Application.JournalRows;
using Prirovan.DigitalLabJournal.Application.JournalVersions;
using Prirovan.DigitalLabJournal.Client.Components.Datatypes;
using Prirovan.DigitalLabJournal.Client.Components.Datatypes.SystemTypes.DisplayTemplates;
using Prirovan.DigitalLabJournal.Client.Contracts.Managers;
using Prirovan.DigitalLabJournal.Client.Contracts.Services;
using Prirovan.DigitalLabJournal.Client.Extensions;
using Prirovan.DigitalLabJournal.Client.Helpers;
using Prirovan.DigitalLabJournal.Client.Layouts;
using Prirovan.DigitalLabJournal.Client.Services;
using Telerik.Blazor.Components;

namespace Prirovan.DigitalLabJournal.Client.Pages.JournalPages.Tablegenerator.Components;

public partial class RowsTable
{
    [Inject]
    private AuthenticationStateProvider _authenticationStateProvider { get; set; }
    [Inject]
    private IStringLocalizer<RowsPage> _localizer { get; set; }

    [Parameter]
    public JournalVersionResponse JournalVersion { get; set; }

    [Parameter]
    public List<JournalRowResponse> JournalRows { get; set; }

    [Parameter]
    public EventCallback<Guid> OnEditRow { get; set; }

    [Parameter]
    public bool ShowActionColumn { get; set; }

    [Parameter]
    public bool ShowPager { get; set; } = true;

    private int _pageSize = 15;
    private int _currentPage = 1;
    private List<int?> _pageSizes = new() { 15, 30, 50, null };
    private bool _userHasAccessToEditRow;
    private int actionColumnIndex;
    private TelerikGrid<Dictionary<string, object>> _telerikGridRef;
    /// <summary>
    /// Set once the saved column order has been applied, so the reorder in OnAfterRenderAsync runs
    /// a single time.
    /// </summary>
    private bool gridColumnReordered;
  /// <summary>
  /// Set in the finally block, so it becomes true even if the permission lookup or column count
  /// throws.
  /// </summary>
  private bool _isInitialized = false;


    protected override async Task OnInitializedAsync()
    {

        await base.OnInitializedAsync();
        try
        {
            var authState = await _authenticationStateProvider.GetAuthenticationStateAsync();

            _userHasAccessToEditRow = authState.User.HasPermission("Permissions.Rows.Edit");
            // The action column follows two fixed system columns, every journal column and the
            // added-by column. For example, 2 + 5 journal columns + 1 gives index 8.
            var systemFixedColumnsCount = 2;
            var journalColumnsCount = JournalVersion.Columns.Count;
            var addedByColumnCount = 1;
            actionColumnIndex = systemFixedColumnsCount + journalColumnsCount + addedByColumnCount;


        }
        finally
        {
            _isInitialized = true;
        }
    }

    private string GetEditRowToolTipText(Dictionary<string, object> row)
    {
        if (CheckEditRowIsDisabled(row))
        {
            return _localizer["Only edit the last row of active version is allowed"];
        }
        return _localizer["Edit"];
    }

    private bool CheckEditRowIsDisabled(Dictionary<string, object> row)
    {
        // Without the edit permission, every row is disabled whatever its data says.
        if (!_userHasAccessToEditRow) return true;

        // A missing key yields a default pair with a null Value, so the parse below fails.
        var editableValue = row.FirstOrDefault(o => o.Key.Equals("Editable"));

        if (bool.TryParse(editableValue.Value?.ToString(), out var editable))
        {
            return !editable;
        }
        // A row with no "Editable" entry, or one that is not a bool, stays editable.
        return false;
    }

    private async Task OnEditClick(Dictionary<string, object> row)
    {
        if (CheckEditRowIsDisabled(row))
        {
            return;
        }

        var idValue = row.FirstOrDefault(o => o.Key.Equals("Id"));

        // An id that cannot be parsed reaches the callback as Guid.Empty.
        var id = Guid.TryParse(idValue.Value?.ToString(), out var _id) ? _id : new Guid();
        await OnEditRow.InvokeAsync(id);
    }


    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        await base.OnAfterRenderAsync(firstRender);
        // This is checked after every render, because the grid reference or its state may not
        // exist yet on the first render. Once the reorder succeeds, the flag stops further
        // attempts.
        if (ShowActionColumn && !gridColumnReordered)
        {
            await ReorderGridColumns();
        }
    }

    private async Task ReorderGridColumns()
    {
        if (!ShowActionColumn || gridColumnReordered)
            return;

        var gridState = _telerikGridRef?.GetState();
        if (gridState == null)
            return;



        // A column whose Id parses as an integer is moved to that index, so Id "3" goes to
        // position 3. Columns with non-numeric ids keep their current index.
        foreach (var column in gridState.ColumnStates)
        {
            if (int.TryParse(column.Id, out var newIndex))
            {
                column.Index = newIndex;
            }
        }
        await _telerikGridRef.SetStateAsync(gridState);
        // The flag is set before StateHasChanged, so the render that call triggers does not
        // reorder again.
        gridColumnReordered = true;
        StateHasChanged();
    }


    private void GetData(GridReadEventArgs args)
    {
        // The whole list is sorted before paging, so each page reflects the global order rather
        // than the order within one page.
        var rows = DoSort(JournalRows, args.Request.Sorts);
        var data = DoPagination(rows, args.Request.Page, args.Request.PageSize);
        args.Data = data.Select(li => li.AsDictionary()).ToList();

        // The total is the full row count, since no filtering is applied here.
        args.Total = JournalRows.Count;
    }

    public List<JournalRowResponse> DoPagination(List<JournalRowResponse> data, int pageNumber, int pageSize)
    {
        // For page 3 with size 15, this skips 30 rows and takes 15. A page past the end gives an
        // empty list.
        return data.Skip(pageSize * (pageNumber - 1)).Take(pageSize).ToList();
    }

    private List<JournalRowResponse> DoSort(List<JournalRowResponse> data, IList<Telerik.DataSource.SortDescriptor> sorts)
    {
        if (sorts != null)
        {
            foreach (var sortDescriptor in sorts)
            {
                // Each descriptor sorts the whole current list again. Because OrderBy is stable,
                // the last descriptor becomes the primary key and earlier descriptors only break
                // its ties.
                data = sortDescriptor.Member switch
                {
                    nameof(JournalRowResponse.CreatedOn) =>
                        sortDescriptor.SortDirection switch
                        {
                            Telerik.DataSource.ListSortDirection.Ascending => data.OrderBy(li => li.CreatedOn.DateTime).ToList(),
                            Telerik.DataSource.ListSortDirection.Descending => data.OrderByDescending(li => li.CreatedOn.DateTime).ToList(),
                            _ => throw new ArgumentOutOfRangeException()
                        },
                    nameof(JournalRowResponse.CreatedById) =>
                        sortDescriptor.SortDirection switch
                        {
                            Telerik.DataSource.ListSortDirection.Ascending => data.OrderBy(li => li.CreatedById).ToList(),
                            Telerik.DataSource.ListSortDirection.Descending => data.OrderByDescending(li => li.CreatedById).ToList(),
                            _ => throw new ArgumentOutOfRangeException()
                        },
                    nameof(JournalRowResponse.AggregatedData.CreatedByName) =>
                        sortDescriptor.SortDirection switch
                        {
                            Telerik.DataSource.ListSortDirection.Ascending => data.OrderBy(li => li.AggregatedData.CreatedByName).ToList(),
                            Telerik.DataSource.ListSortDirection.Descending => data.OrderByDescending(li => li.AggregatedData.CreatedByName).ToList(),
                            _ => throw new ArgumentOutOfRangeException()
                        },
                    _ =>
                        sortDescriptor.SortDirection switch
                        {
                            Telerik.DataSource.ListSortDirection.Ascending => data.OrderBy(li => li.Values.First(na => na.ColumnName.Equals(sortDescriptor.Member)).Value).ToList(),
                            Telerik.DataSource.ListSortDirection.Descending => data.OrderByDescending(li => li.Values.First(na => na.ColumnName.Equals(sortDescriptor.Member)).Value).ToList(),
                            _ => throw new ArgumentOutOfRangeException()
                        },
                };
            }
        }
        // With null sorts, the same list instance is returned unsorted.
        return data;
    }

    public void RefreshGrid()
    {
        // Rebinding makes the grid request data again through GetData, which picks up any change
        // to JournalRows.
        _telerikGridRef.Rebind();

    }
}
