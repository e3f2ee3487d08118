/*
 * A DrasalixException subtype with no state of its own, whose message is optional.
 */
using Prirovan.DigitalLabJournal.CrossCutting.Exceptions;

namespace Prirovan.DigitalLabJournal.Application.Exceptions;

public sealed class HttpHeaderException : DrasalixException
{
    public HttpHeaderException()
    {
    }

    public HttpHeaderException(string message)
        : base(message)
    {
    }
}
