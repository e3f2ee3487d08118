/*
 * Holds one exception's message, type name and stack trace, linking to the node of its inner
 * exception to form a chain.
 */
namespace Prirovan.DigitalLabJournal.CrossCutting.Utilities;

public sealed class ExceptionNode
{
    public string Message { get; set; } = null!;
    public string TypeString { get; set; } = null!;
    public string? StackTrace { get; set; }
    public ExceptionNode? InnerException { get; set; }
}
