/*
 * Query helpers that sort an IQueryable by a property named in text and cut it into one page with
 * the total row count.
 */
using System.Linq.Expressions;
using System.Reflection;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Localization;
using Prirovan.DigitalLabJournal.Application.Common.Models;
using Prirovan.DigitalLabJournal.Application.Exceptions;

namespace Prirovan.DigitalLabJournal.Application.Common.Extensions;

public static class QueryableExtensions
{
    public static IQueryable<T> SortBy<T>(this IQueryable<T> query, string sortBy, IStringLocalizer localizer)
    {
        // sortBy has the form "Property [direction]". For example, "createdAt desc" matches a
        // CreatedAt property without regard to case and sorts descending. An unknown name throws
        // ApplicationResultException keyed by SortBy. An empty or blank string leaves no parts, so
        // parts[0] throws IndexOutOfRangeException.
        var parts = sortBy.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        var property = typeof(T).GetProperty(parts[0], BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase)
            ?? throw new ApplicationResultException(new Dictionary<string, string>
            {
                [nameof(FilterableQuery.SortBy)] = localizer["Cannot sort by '{0}'.", parts[0]]
            });

        var parameter = Expression.Parameter(typeof(T));
        var keySelector = Expression.Lambda(Expression.Property(parameter, property), parameter);
        // Any second word other than desc, or no second word at all, sorts ascending.
        var descending = parts.Length > 1 && parts[1].Equals("desc", StringComparison.OrdinalIgnoreCase);
        // The OrderBy or OrderByDescending call is built as an expression tree, so the query
        // provider can translate it instead of sorting in memory.
        var call = Expression.Call(typeof(Queryable), descending ? nameof(Queryable.OrderByDescending) : nameof(Queryable.OrderBy),
            [typeof(T), property.PropertyType], query.Expression, Expression.Quote(keySelector));

        return query.Provider.CreateQuery<T>(call);
    }

    public static async Task<PagedList<T>> ToPagedListAsync<T>(this IQueryable<T> query, int pageNumber, int rowsPerPage)
    {
        // pageNumber is 1-based: page 3 with 20 rows per page skips 40 rows and takes 20. The
        // total count runs as a separate query over the whole, unpaged source.
        return new PagedList<T>(await query.Skip((pageNumber - 1) * rowsPerPage).Take(rowsPerPage).ToListAsync())
        {
            TotalRows = await query.CountAsync(),
            PageNumber = pageNumber,
            RowsPerPage = rowsPerPage
        };
    }
}
