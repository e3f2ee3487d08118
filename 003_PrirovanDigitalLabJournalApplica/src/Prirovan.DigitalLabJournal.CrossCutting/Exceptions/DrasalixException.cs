/*
 * Gives the application's own exception type with the usual three constructors, which pass any
 * message and inner exception on to Exception.
 */
namespace Prirovan.DigitalLabJournal.CrossCutting.Exceptions;

public class DrasalixException : Exception
{
    public DrasalixException()
    {
    }

    public DrasalixException(string message) : base(message)
    {
    }

    public DrasalixException(string message, Exception innerException) : base(message, innerException)
    {
    }
}
