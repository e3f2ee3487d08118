// Stand-in for Telerik.DataSource's DataSourceRequest, ListSortDirection and SortDescriptor: the paging and sorting a grid asks OnRead for.
namespace Telerik.DataSource;

public enum ListSortDirection { Ascending, Descending }

public class SortDescriptor
{
    public string Member { get; set; } = string.Empty;
    public ListSortDirection SortDirection { get; set; }
}

public class DataSourceRequest
{
    public int Page { get; set; }
    public int PageSize { get; set; }
    public IList<SortDescriptor> Sorts { get; set; } = new List<SortDescriptor>();
}
