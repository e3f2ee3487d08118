namespace Prirovan.DigitalLabJournal.Application.Common.Models;

/// <summary>One page of items; on the wire it is the plain list of them, as the client reads it.</summary>
public sealed class PagedList<T>(IEnumerable<T> items) : List<T>(items)
{
    public int PageNumber { get; init; }
    public int RowsPerPage { get; init; }
    public int TotalRows { get; init; }
}
