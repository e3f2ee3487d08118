/*
 * Copies an exception and its inner-exception chain into ExceptionNode objects, recursing once per
 * level. Only InnerException is followed, and the type falls back to its short name when FullName
 * is null.
 */
namespace Prirovan.DigitalLabJournal.CrossCutting.Utilities;

public sealed class ExceptionTreeBuilder
{
    public ExceptionNode Create(Exception exception) => new()
    {
        Message = exception.Message,
        TypeString = exception.GetType().FullName ?? exception.GetType().Name,
        StackTrace = exception.StackTrace,
        InnerException = exception.InnerException is null ? null : Create(exception.InnerException)
    };
}
