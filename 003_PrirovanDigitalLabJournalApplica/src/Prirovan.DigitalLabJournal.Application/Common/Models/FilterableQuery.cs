/*
 * Base for list queries with optional search and sort text, and paging that defaults to page 1 of
 * 10 rows.
 */
namespace Prirovan.DigitalLabJournal.Application.Common.Models;

public abstract class FilterableQuery
{
    public string? SearchText { get; set; }
    public string? SortBy { get; set; }
    public int PageNumber { get; set; } = 1;
    public int RowsPerPage { get; set; } = 10;
}
