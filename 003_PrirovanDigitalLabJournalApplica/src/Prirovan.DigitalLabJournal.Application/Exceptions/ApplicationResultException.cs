/*
 * A DrasalixException that carries either a message, defaulting to "Internal server error", or a
 * dictionary of validation errors keyed by string.
 */
using Prirovan.DigitalLabJournal.CrossCutting.Exceptions;

namespace Prirovan.DigitalLabJournal.Application.Exceptions;

public sealed class ApplicationResultException : DrasalixException
{
    public Dictionary<string, string> ValidationErrors { get; set; } = new Dictionary<string, string>();

    public ApplicationResultException()
        : base("Internal server error")
    {
    }

    public ApplicationResultException(string message)
        : base(message)
    {
    }

    /// <summary>
    /// Copies the given errors into a new dictionary, so later changes to the caller's dictionary
    /// are not seen here. The message comes from the base parameterless constructor.
    /// </summary>
    public ApplicationResultException(IDictionary<string, string> validationErrors)
    {
        ValidationErrors = new Dictionary<string, string>(validationErrors);
    }

    public ApplicationResultException(string message, Exception innerException)
        : base(message, innerException)
    {
    }
}
