/*
 * A DrasalixException subtype with three constructors. Without a message it uses fixed text saying
 * the resource has been removed, and it can also wrap an inner exception.
 */
using Prirovan.DigitalLabJournal.CrossCutting.Exceptions;

namespace Prirovan.DigitalLabJournal.Application.Exceptions;

public sealed class ResourceGoneException : DrasalixException
{
    public ResourceGoneException()
        : base("The requested resource is no longer provided and has been removed.")
    {
    }

    public ResourceGoneException(string message)
        : base(message)
    {
    }

    public ResourceGoneException(string message, Exception innerException)
        : base(message, innerException)
    {
    }
}
