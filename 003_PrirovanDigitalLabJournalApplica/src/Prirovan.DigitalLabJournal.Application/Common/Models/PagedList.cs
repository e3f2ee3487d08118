namespace Prirovan.DigitalLabJournal.Application.Common.Models;

public sealed class PagedList<T>
{
    public IReadOnlyList<T> Items { get; init; } = [];
    public int PageNumber { get; init; }
    public int RowsPerPage { get; init; }
    public int TotalRows { get; init; }
}
