/*
 * A DrasalixException subtype that takes only a required error message and adds no state.
 */
using Prirovan.DigitalLabJournal.CrossCutting.Exceptions;

namespace Prirovan.DigitalLabJournal.Application.Exceptions;

public sealed class VersionOnReleasedException : DrasalixException
{
    public VersionOnReleasedException(string errorMessage) : base(errorMessage)
    {
    }
}
