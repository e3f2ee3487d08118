/*
 * Defines an exception for a missing resource that passes its message to the DrasalixException
 * base.
 */
using Prirovan.DigitalLabJournal.CrossCutting.Exceptions;

namespace Prirovan.DigitalLabJournal.Application.Exceptions;

public sealed class NotFoundException : DrasalixException
{
    public NotFoundException(string message) : base(message)
    {
    }
}
