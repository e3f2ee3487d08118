// Stand-in for Telerik UI for Blazor's TelerikGrid<TItem>: a plain HTML table of the registered columns with paging, sorting (through OnRead when given), row classes, checkbox selection, detail rows, a toolbar and column-order state.
using System.Globalization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Telerik.DataSource;

namespace Telerik.Blazor.Components;

public class TelerikGrid<TItem> : ComponentBase, IGridOwner, IDisposable
{
    private readonly List<IComponent> _parts = [];
    private readonly Dictionary<IComponent, int> _stateIndexes = [];
    private readonly List<SortDescriptor> _sorts = [];
    private readonly HashSet<object> _expanded = [];
    private List<TItem> _readData = [];
    private int _readTotal;
    private int _version;
    private bool _disposed;

    [Parameter] public IEnumerable<TItem>? Data { get; set; }
    [Parameter] public bool Pageable { get; set; }
    [Parameter] public bool Sortable { get; set; }
    /// <summary>
    /// Groupable, Reorderable, Resizable, FilterMode and EditMode are never read, so this grid
    /// offers no grouping, column dragging, resizing, filtering or editing, all of which Telerik's
    /// grid provides when they are set.
    /// </summary>
    [Parameter] public bool Groupable { get; set; }
    [Parameter] public bool Reorderable { get; set; }
    [Parameter] public bool Resizable { get; set; }
    [Parameter] public GridFilterMode FilterMode { get; set; }
    [Parameter] public GridEditMode EditMode { get; set; }
    [Parameter] public int PageSize { get; set; } = 10;
    [Parameter] public EventCallback<int> PageSizeChanged { get; set; }
    [Parameter] public int Page { get; set; } = 1;
    [Parameter] public EventCallback<int> PageChanged { get; set; }
    [Parameter] public EventCallback<GridReadEventArgs> OnRead { get; set; }
    [Parameter] public Action<GridRowRenderEventArgs>? OnRowRender { get; set; }
    /// <summary>
    /// SelectionMode and CheckBoxOnlySelection are never read, so rows change selection only
    /// through their checkboxes and Single mode still keeps several items. Telerik's grid also
    /// selects on row click and keeps one item in Single mode.
    /// </summary>
    [Parameter] public GridSelectionMode SelectionMode { get; set; }
    [Parameter] public IEnumerable<TItem>? SelectedItems { get; set; }
    [Parameter] public EventCallback<IEnumerable<TItem>> SelectedItemsChanged { get; set; }
    [Parameter] public RenderFragment? GridSettings { get; set; }
    [Parameter] public RenderFragment? GridColumns { get; set; }
    [Parameter] public RenderFragment? GridToolBarTemplate { get; set; }
    [Parameter] public RenderFragment<TItem>? DetailTemplate { get; set; }

    public void Rebind() => _ = InvokeAsync(async () =>
    {
        await ReadAsync();
        Refresh();
    });

    /// <summary>
    /// The state holds only column order, whereas Telerik's state also carries sorting, filtering,
    /// paging, grouping and column widths.
    /// </summary>
    public TelerikGridState<TItem> GetState() => new()
    {
        ColumnStates = Columns.Select((column, index) => new GridColumnState { Id = (column as GridColumn)?.Id, Index = index, Column = column }).ToList()
    };

    /// <summary>
    /// Only each known column's Index is applied here, whereas Telerik's SetStateAsync also
    /// restores sorts, filters and page.
    /// </summary>
    public Task SetStateAsync(TelerikGridState<TItem> state)
    {
        foreach (var columnState in state.ColumnStates.Where(c => c.Column is not null && _parts.Contains(c.Column)))
            _stateIndexes[columnState.Column!] = columnState.Index;
        return InvokeAsync(Refresh);
    }

    public override Task SetParametersAsync(ParameterView parameters)
    {
        _version++;
        return base.SetParametersAsync(parameters);
    }

    protected override Task OnInitializedAsync() => ReadAsync();

    void IGridOwner.Add(IComponent part)
    {
        _parts.Add(part);
        Refresh();
    }

    void IGridOwner.Remove(IComponent part)
    {
        _parts.Remove(part);
        _stateIndexes.Remove(part);
        Refresh();
    }

    void IGridOwner.Refresh() => Refresh();

    public void Dispose() => _disposed = true;

    private void Refresh()
    {
        if (!_disposed) StateHasChanged();
    }

    private GridPagerSettings? Pager => _parts.OfType<GridPagerSettings>().LastOrDefault();

    private List<IComponent> Columns => _parts.Where(part => part is not GridPagerSettings)
        .Select((part, index) => (part, index))
        .OrderBy(p => _stateIndexes.TryGetValue(p.part, out var stateIndex) ? stateIndex : p.index)
        .Select(p => p.part).ToList();

    private int Total => OnRead.HasDelegate ? _readTotal : Data?.Count() ?? 0;

    private async Task ReadAsync()
    {
        if (!OnRead.HasDelegate) return;
        // The request carries only page, page size and sorts, whereas Telerik's also fills filters
        // and groups.
        var args = new GridReadEventArgs { Request = new DataSourceRequest { Page = Page, PageSize = PageSize, Sorts = _sorts.ToList() } };
        await OnRead.InvokeAsync(args);
        _readData = args.Data?.Cast<TItem>().ToList() ?? [];
        _readTotal = args.Total;
    }

    private List<TItem> View()
    {
        if (OnRead.HasDelegate) return _readData;
        var items = Data ?? [];
        foreach (var sort in _sorts)
            items = sort.SortDirection == ListSortDirection.Ascending
                ? items.OrderBy(item => GetValue(item, sort.Member), Comparer<object?>.Default)
                : items.OrderByDescending(item => GetValue(item, sort.Member), Comparer<object?>.Default);
        return (Pageable ? items.Skip((Page - 1) * PageSize).Take(PageSize) : items).ToList();
    }

    private async Task GoToPageAsync(int page)
    {
        if (page == Page) return;
        Page = page;
        await PageChanged.InvokeAsync(page);
        await ReadAsync();
    }

    private async Task ChangePageSizeAsync(string? value)
    {
        PageSize = int.TryParse(value, out var size) ? size : Math.Max(Total, 1);
        Page = 1;
        await PageSizeChanged.InvokeAsync(PageSize);
        await PageChanged.InvokeAsync(Page);
        await ReadAsync();
    }

    private async Task SortAsync(string field)
    {
        var direction = _sorts.FirstOrDefault(s => s.Member == field)?.SortDirection;
        _sorts.Clear();
        if (direction != ListSortDirection.Descending)
            _sorts.Add(new SortDescriptor { Member = field, SortDirection = direction is null ? ListSortDirection.Ascending : ListSortDirection.Descending });
        await ReadAsync();
    }

    private bool IsSelected(TItem item) => SelectedItems?.Contains(item) == true;

    private Task SelectAsync(IReadOnlyCollection<TItem> items, bool selected)
    {
        var selection = (SelectedItems ?? []).Where(item => !items.Contains(item)).ToList();
        if (selected) selection.AddRange(items);
        SelectedItems = selection;
        return SelectedItemsChanged.InvokeAsync(selection);
    }

    private static object? GetValue(object? item, string? field)
    {
        if (item is null || string.IsNullOrEmpty(field)) return null;
        if (item is IDictionary<string, object> dictionary) return dictionary.TryGetValue(field, out var value) ? value : null;
        foreach (var name in field.Split('.'))
            item = item?.GetType().GetProperty(name)?.GetValue(item);
        return item;
    }

    private static string? Format(object? value, string? format) =>
        value is null ? null
        : string.IsNullOrEmpty(format) ? Convert.ToString(value, CultureInfo.CurrentCulture)
        : string.Format(CultureInfo.CurrentCulture, format, value);

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<CascadingValue<IGridOwner>>(0);
        builder.AddComponentParameter(1, "Value", this);
        builder.AddComponentParameter(2, "IsFixed", true);
        builder.AddComponentParameter(3, "ChildContent", (RenderFragment)(parts =>
        {
            parts.OpenComponent<GridPartsHost>(0);
            parts.AddComponentParameter(1, "Version", _version);
            parts.AddComponentParameter(2, "ChildContent", (RenderFragment)(content =>
            {
                content.AddContent(0, GridSettings);
                content.AddContent(1, GridColumns);
            }));
            parts.CloseComponent();
        }));
        builder.CloseComponent();

        var columns = Columns;
        var view = View();
        var position = Pager?.Position ?? PagerPosition.Bottom;

        builder.OpenElement(4, "div");
        builder.AddAttribute(5, "class", "k-grid");
        if (GridToolBarTemplate is not null)
        {
            builder.OpenElement(6, "div");
            builder.AddAttribute(7, "class", "k-toolbar");
            builder.AddContent(8, GridToolBarTemplate);
            builder.CloseElement();
        }
        if (Pageable && position != PagerPosition.Bottom)
        {
            builder.OpenRegion(9);
            RenderPager(builder);
            builder.CloseRegion();
        }

        builder.OpenElement(10, "table");
        builder.AddAttribute(11, "class", "k-table");
        builder.OpenElement(12, "thead");
        builder.OpenElement(13, "tr");
        if (DetailTemplate is not null)
        {
            builder.OpenElement(14, "th");
            builder.AddAttribute(15, "class", "k-hierarchy-cell");
            builder.CloseElement();
        }
        foreach (var column in columns)
        {
            builder.OpenRegion(16);
            RenderHeader(builder, column, view);
            builder.CloseRegion();
        }
        builder.CloseElement();
        builder.CloseElement();

        builder.OpenElement(17, "tbody");
        foreach (var item in view)
        {
            builder.OpenRegion(18);
            RenderRow(builder, item, columns);
            builder.CloseRegion();
        }
        if (view.Count == 0)
        {
            builder.OpenElement(19, "tr");
            builder.AddAttribute(20, "class", "k-grid-norecords");
            builder.OpenElement(21, "td");
            builder.AddAttribute(22, "colspan", Math.Max(1, columns.Count + (DetailTemplate is null ? 0 : 1)));
            builder.AddContent(23, "No records available.");
            builder.CloseElement();
            builder.CloseElement();
        }
        builder.CloseElement();
        builder.CloseElement();

        if (Pageable && position != PagerPosition.Top)
        {
            builder.OpenRegion(24);
            RenderPager(builder);
            builder.CloseRegion();
        }
        builder.CloseElement();
    }

    private void RenderHeader(RenderTreeBuilder builder, IComponent part, List<TItem> view)
    {
        builder.OpenElement(0, "th");
        if (part is GridCheckboxColumn checkboxColumn)
        {
            builder.AddAttribute(1, "class", "k-checkbox-column");
            if (checkboxColumn.SelectAll)
            {
                var allSelected = view.Count > 0 && view.All(IsSelected);
                builder.OpenElement(2, "input");
                builder.AddAttribute(3, "type", "checkbox");
                builder.AddAttribute(4, "class", "k-checkbox");
                builder.AddAttribute(5, "checked", allSelected);
                builder.AddAttribute(6, "onchange", EventCallback.Factory.Create(this, () => SelectAsync(view, !allSelected)));
                builder.CloseElement();
            }
        }
        else if (part is GridColumn column)
        {
            var field = column.Field;
            builder.AddAttribute(7, "style", column.Width is null ? null : $"width:{column.Width}");
            if (Sortable && !string.IsNullOrEmpty(field))
            {
                builder.AddAttribute(8, "class", "k-sortable");
                builder.AddAttribute(9, "onclick", EventCallback.Factory.Create(this, () => SortAsync(field)));
            }
            if (column.HeaderTemplate is not null)
                builder.AddContent(10, column.HeaderTemplate);
            else
                builder.AddContent(11, column.Title ?? field);
            var sort = _sorts.FirstOrDefault(s => s.Member == field);
            if (sort is not null)
                builder.AddContent(12, sort.SortDirection == ListSortDirection.Ascending ? " ▲" : " ▼");
        }
        builder.CloseElement();
    }

    private void RenderRow(RenderTreeBuilder builder, TItem item, List<IComponent> columns)
    {
        var args = new GridRowRenderEventArgs { Item = item };
        OnRowRender?.Invoke(args);
        var selected = IsSelected(item);
        var expanded = item is not null && _expanded.Contains(item);

        builder.OpenElement(0, "tr");
        builder.AddAttribute(1, "class", string.Join(" ", new[] { args.Class, selected ? "k-selected" : null }.Where(c => !string.IsNullOrEmpty(c))));
        if (DetailTemplate is not null)
        {
            builder.OpenElement(2, "td");
            builder.AddAttribute(3, "class", "k-hierarchy-cell");
            builder.OpenElement(4, "button");
            builder.AddAttribute(5, "type", "button");
            builder.AddAttribute(6, "class", "k-button");
            builder.AddAttribute(7, "onclick", EventCallback.Factory.Create(this, () =>
            {
                if (item is not null && !_expanded.Remove(item)) _expanded.Add(item);
            }));
            builder.AddContent(8, expanded ? "−" : "+");
            builder.CloseElement();
            builder.CloseElement();
        }
        foreach (var part in columns)
        {
            builder.OpenElement(9, "td");
            if (part is GridCheckboxColumn)
            {
                builder.AddAttribute(10, "class", "k-checkbox-column");
                builder.OpenElement(11, "input");
                builder.AddAttribute(12, "type", "checkbox");
                builder.AddAttribute(13, "class", "k-checkbox");
                builder.AddAttribute(14, "checked", selected);
                builder.AddAttribute(15, "onchange", EventCallback.Factory.Create(this, () => SelectAsync([item], !selected)));
                builder.CloseElement();
            }
            else if (part is GridColumn column)
            {
                if (column.TextAlign is { } align)
                    builder.AddAttribute(16, "style", $"text-align:{align.ToString().ToLowerInvariant()}");
                if (column.Template is not null)
                    builder.AddContent(17, column.Template(item!));
                else
                    builder.AddContent(18, Format(GetValue(item, column.Field), column.DisplayFormat));
            }
            builder.CloseElement();
        }
        builder.CloseElement();

        if (expanded && DetailTemplate is not null)
        {
            builder.OpenElement(19, "tr");
            builder.AddAttribute(20, "class", "k-detail-row");
            builder.OpenElement(21, "td");
            builder.CloseElement();
            builder.OpenElement(22, "td");
            builder.AddAttribute(23, "colspan", Math.Max(1, columns.Count));
            builder.AddContent(24, DetailTemplate(item));
            builder.CloseElement();
            builder.CloseElement();
        }
    }

    private void RenderPager(RenderTreeBuilder builder)
    {
        var total = Total;
        var pages = Math.Max(1, (int)Math.Ceiling(total / (double)Math.Max(PageSize, 1)));
        var pager = Pager;

        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "k-pager");
        RenderPageButton(builder, 2, "«", 1, Page > 1);
        RenderPageButton(builder, 3, "‹", Page - 1, Page > 1);
        if (pager?.InputType == PagerInputType.Input)
        {
            builder.OpenElement(4, "input");
            builder.AddAttribute(5, "type", "number");
            builder.AddAttribute(6, "class", "k-pager-input");
            builder.AddAttribute(7, "min", 1);
            builder.AddAttribute(8, "max", pages);
            builder.AddAttribute(9, "value", Page);
            builder.AddAttribute(10, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, e =>
                int.TryParse(e.Value?.ToString(), out var page) ? GoToPageAsync(Math.Clamp(page, 1, pages)) : Task.CompletedTask));
            builder.CloseElement();
            builder.AddContent(11, $" / {pages}");
        }
        else
        {
            var count = Math.Max(1, pager?.ButtonCount ?? 10);
            var first = Math.Max(1, Math.Min(Page - count / 2, pages - count + 1));
            for (var page = first; page <= Math.Min(pages, first + count - 1); page++)
                RenderPageButton(builder, 12, page.ToString(CultureInfo.CurrentCulture), page, true, page == Page);
        }
        RenderPageButton(builder, 13, "›", Page + 1, Page < pages);
        RenderPageButton(builder, 14, "»", pages, Page < pages);

        if (pager?.PageSizes is { } sizes)
        {
            builder.OpenElement(15, "select");
            builder.AddAttribute(16, "class", "k-pager-sizes");
            builder.AddAttribute(17, "value", sizes.Contains(PageSize) || !sizes.Contains(null) ? PageSize.ToString(CultureInfo.InvariantCulture) : "all");
            builder.AddAttribute(18, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, e => ChangePageSizeAsync(e.Value?.ToString())));
            foreach (var size in sizes)
            {
                builder.OpenElement(19, "option");
                builder.AddAttribute(20, "value", size?.ToString(CultureInfo.InvariantCulture) ?? "all");
                builder.AddContent(21, size?.ToString(CultureInfo.CurrentCulture) ?? "All");
                builder.CloseElement();
            }
            builder.CloseElement();
        }

        builder.OpenElement(22, "span");
        builder.AddAttribute(23, "class", "k-pager-info");
        builder.AddContent(24, total == 0 ? "No items to display"
            : $"{(Page - 1) * PageSize + 1} - {Math.Min(Page * PageSize, total)} of {total} items");
        builder.CloseElement();
        builder.CloseElement();
    }

    private void RenderPageButton(RenderTreeBuilder builder, int sequence, string text, int page, bool enabled, bool selected = false)
    {
        builder.OpenRegion(sequence);
        builder.OpenElement(0, "button");
        builder.AddAttribute(1, "type", "button");
        builder.AddAttribute(2, "class", selected ? "k-button k-selected" : "k-button");
        builder.AddAttribute(3, "disabled", !enabled);
        builder.AddAttribute(4, "onclick", EventCallback.Factory.Create(this, () => GoToPageAsync(page)));
        builder.AddContent(5, text);
        builder.CloseElement();
        builder.CloseRegion();
    }
}
